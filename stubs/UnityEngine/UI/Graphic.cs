// Stand-in for uGUI's graphics (UnityEngine.UI): Graphic, Image, RawImage and Text keep what is set on them (nothing is drawn).
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        Material _material;

        public Color color { get => m_Color; set => m_Color = value; }

        /// <summary>The default UI material of this graphic (no material is set on graphics here).</summary>
        public virtual Material materialForRendering => _material ??= new Material { name = "Default UI Material" };

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text { get => m_Text; set => m_Text = value; }
    }
}
