// Stand-in for UnityEngine.Tilemaps: a tilemap's colour and animation rate, and its collider (nothing is drawn or collides).
namespace UnityEngine.Tilemaps
{
    public sealed class Tilemap : Component
    {
        [SerializeField] Color _color = Color.white;
        [SerializeField] float _animationFrameRate = 1f;

        public Color color { get => _color; set => _color = value; }
        public float animationFrameRate { get => _animationFrameRate; set => _animationFrameRate = value; }
    }

    public sealed class TilemapCollider2D : Collider2D
    {
    }
}
