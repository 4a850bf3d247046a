// Stand-in for UnityEngine's renderers, sprites, meshes and materials: plain values kept as set (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        [SerializeField] bool _enabled = true;
        [SerializeField] Material _sharedMaterial;
        bool _instanced;
        internal bool _visible = true, _drawn;

        public bool enabled { get => _enabled; set => _enabled = value; }

        /// <summary>True unless the host says otherwise (UnityHost.RenderingHost.SetVisible).</summary>
        public bool isVisible => _visible;

        /// <summary>A renderer the scene gave no material gets a default one of its own.</summary>
        public Material sharedMaterial
        {
            get => _sharedMaterial ??= new Material { name = "Default-Material" };
            set { _sharedMaterial = value; _instanced = false; }
        }

        /// <summary>As in Unity, the first access copies the shared material and the renderer
        /// uses the copy from then on (sharedMaterial returns it too).</summary>
        public Material material
        {
            get
            {
                if (!_instanced)
                {
                    _sharedMaterial = new Material(sharedMaterial);
                    _instanced = true;
                }
                return _sharedMaterial;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] Color _color = Color.white;
        [SerializeField] bool _flipX;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
        public bool flipX { get => _flipX; set => _flipX = value; }
    }

    public sealed class LineRenderer : Renderer
    {
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    /// <summary>Keeps the values set on it; ints are kept as floats, as in Unity.</summary>
    public class Material : Object
    {
        internal readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Texture> Textures = new Dictionary<string, Texture>();

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var pair in source.Floats) Floats[pair.Key] = pair.Value;
            foreach (var pair in source.Textures) Textures[pair.Key] = pair.Value;
        }

        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value) => Floats[name] = value;
        public void SetInt(string name, int value) => Floats[name] = value;
        public void SetTexture(string name, Texture value) => Textures[name] = value;
    }
}
