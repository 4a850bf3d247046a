// Stand-in for UnityEngine.Playables.PlayableDirector: a timeline that plays for its duration on the host loop's scaled time (its tracks are scene data, not played).
using System;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        [SerializeField] double _duration;
        double _time;
        bool _playing;
        float _playedAt;

        /// <summary>The timeline asset's length; the host sets it (UnityHost.PlayablesHost.SetDuration).</summary>
        public double duration { get => _duration; internal set => _duration = value; }

        /// <summary>Moves with scaled time while playing; when it reaches the duration the
        /// director stops and goes back to 0, as a timeline with wrap mode None does.</summary>
        public double time
        {
            get { Advance(); return _time; }
            set { Advance(); _time = value; _playedAt = Time.time; }
        }

        internal bool IsPlaying { get { Advance(); return _playing; } }

        public void Play()
        {
            if (IsPlaying) return;
            _playing = true;
            _playedAt = Time.time;
        }

        public void Stop()
        {
            _playing = false;
            _time = 0;
        }

        /// <summary>Applies the timeline at its current time: the tracks are not played here.</summary>
        public void Evaluate() { }

        void Advance()
        {
            if (!_playing) return;
            _time += Time.time - _playedAt;
            _playedAt = Time.time;
            if (_time >= _duration - 1e-4) Stop();
        }
    }
}
