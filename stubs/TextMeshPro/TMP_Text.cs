// Stand-in for TextMeshPro (TMPro) texts: the text, its colour and a simple layout (one quad a character) that src can recolour and move.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TMP_VertexDataUpdateFlags { Colors32 = 1 }

    public struct TMP_CharacterInfo
    {
        public Color32 color;
        public int materialReferenceIndex;
        public int vertexIndex;
        public bool isVisible;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo;
        public TMP_MeshInfo[] meshInfo;

        /// <summary>Lays the text out in one line: character i is the unit quad from x = i to i + 1,
        /// its four vertices at vertexIndex 4 * i in mesh 0; white space is not visible.</summary>
        internal TMP_TextInfo(string text, Color32 color, Mesh mesh) => Layout(text, color, mesh);

        internal void Layout(string text, Color32 color, Mesh mesh)
        {
            int count = text.Length;
            var mesh0 = new TMP_MeshInfo { mesh = mesh, vertices = new Vector3[count * 4], colors32 = new Color32[count * 4] };
            characterInfo = new TMP_CharacterInfo[count];
            for (int i = 0; i < count; i++)
            {
                characterInfo[i] = new TMP_CharacterInfo { color = color, vertexIndex = i * 4, isVisible = !char.IsWhiteSpace(text[i]) };
                mesh0.vertices[i * 4 + 0] = new Vector3(i, 0f, 0f);
                mesh0.vertices[i * 4 + 1] = new Vector3(i, 1f, 0f);
                mesh0.vertices[i * 4 + 2] = new Vector3(i + 1, 1f, 0f);
                mesh0.vertices[i * 4 + 3] = new Vector3(i + 1, 0f, 0f);
                for (int v = 0; v < 4; v++) mesh0.colors32[i * 4 + v] = color;
            }
            mesh.vertices = (Vector3[])mesh0.vertices.Clone();
            meshInfo = new[] { mesh0 };
        }
    }

    public class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";
        TMP_TextInfo _textInfo;
        string _laidOut;
        Color _laidOutColor;
        Mesh _mesh;

        public string text { get => m_text; set => m_text = value; }

        /// <summary>The layout as the last draw left it: laid out again only when the text or colour has changed since.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null || _laidOut != text || _laidOutColor != color) ForceMeshUpdate();
                return _textInfo;
            }
        }

        /// <summary>Lays the text out again into the same textInfo, dropping any edits made to the vertices and colours.</summary>
        public void ForceMeshUpdate()
        {
            _laidOut = text;
            _laidOutColor = color;
            if (_textInfo == null) _textInfo = new TMP_TextInfo(text ?? "", color, _mesh ??= new Mesh());
            else _textInfo.Layout(text ?? "", color, _mesh);
        }

        /// <summary>Nothing is drawn: the edited arrays in textInfo are the result.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        /// <summary>Nothing is drawn: the mesh keeps the vertices src gave it.</summary>
        public void UpdateGeometry(Mesh mesh, int index) { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
