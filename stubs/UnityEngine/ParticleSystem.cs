// Stand-in for UnityEngine.ParticleSystem: playing or not, and the module values set on it (no particle is simulated).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] Color _startColor = Color.white;
        [SerializeField] bool _loop = true;
        [SerializeField] float _rateOverTime = 10f;
        internal bool _playing;

        /// <summary>Like Unity's modules, a copy still reads and writes this system.</summary>
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// Unity's Play and Stop also act on child systems by default. These only set this system's
        /// flag.
        /// </summary>
        public void Play() => _playing = true;
        public void Stop() => _playing = false;

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }

            public Color startColor { get => _system._startColor; set => _system._startColor = value; }
            public bool loop { get => _system._loop; set => _system._loop = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }

            public MinMaxCurve rateOverTime
            {
                get => new MinMaxCurve(_system._rateOverTime);
                set => _system._rateOverTime = value.constant;
            }
        }

        public struct MinMaxCurve
        {
            internal MinMaxCurve(float constant) { this.constant = constant; }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
