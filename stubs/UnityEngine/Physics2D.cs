// Stand-in for UnityEngine's 2D physics: bodies, colliders and joints keep their values; there is no physics world, so queries find only what the host answers (UnityHost.PhysicsHost).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        internal static Func<Vector2, Vector2, float, int, RaycastHit2D> Caster;
        internal static readonly HashSet<(Collider2D, Collider2D)> Ignored = new HashSet<(Collider2D, Collider2D)>();

        static Physics2D()
        {
            UnityHost.Loop.Resetting += () => { Caster = null; Ignored.Clear(); };
        }

        /// <summary>No physics world is simulated: the hit is what the host answers, or nothing.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            Caster?.Invoke(origin, direction, distance, layerMask) ?? default;

        /// <summary>Kept as pairs, so the host can tell which colliders pass through each other.</summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            Ignored.Remove((collider2, collider1));
            if (ignore) Ignored.Add((collider1, collider2));
            else Ignored.Remove((collider1, collider2));
        }
    }

    public struct RaycastHit2D
    {
        Collider2D _collider;
        Vector2 _point;
        float _distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            _collider = collider;
            _point = point;
            _distance = distance;
        }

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
