// Stand-in for URP's UnityEngine.Rendering.Universal.Light2D: colour and intensity kept (nothing is lit).
namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : Behaviour
    {
        [SerializeField] Color _color = Color.white;
        [SerializeField] float _intensity = 1f;

        public Color color { get => _color; set => _color = value; }
        public float intensity { get => _intensity; set => _intensity = value; }
    }
}
