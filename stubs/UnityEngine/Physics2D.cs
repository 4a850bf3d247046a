// Stand-in for UnityEngine's 2D physics: bodies, colliders and joints keep their values; there is no physics world, so queries find nothing.
namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>No physics world is simulated: nothing is ever hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true) { }
    }

    public struct RaycastHit2D
    {
        Collider2D _collider;
        Vector2 _point;
        float _distance;

        public Vector2 point => _point;
        public float distance => _distance;
        public Collider2D collider => _collider;
        public Transform transform => _collider ? _collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit._collider;
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 _size = new Vector2(1f, 1f);
        [SerializeField] Vector2 _offset;

        public Vector2 size { get => _size; set => _size = value; }
        public Vector2 offset { get => _offset; set => _offset = value; }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D _bodyType;

        public RigidbodyType2D bodyType { get => _bodyType; set => _bodyType = value; }
        public Vector2 velocity { get; set; }

        /// <summary>Plain: a dynamic body's velocity grows by the force as is (mass 1, one step).</summary>
        public void AddForce(Vector2 force)
        {
            if (_bodyType == RigidbodyType2D.Dynamic) velocity += force;
        }
    }

    public class Joint2D : Behaviour
    {
    }

    public sealed class DistanceJoint2D : Joint2D
    {
        [SerializeField] float _distance = 1f;

        public float distance { get => _distance; set => _distance = value; }
    }
}
