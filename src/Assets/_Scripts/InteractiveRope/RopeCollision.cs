/*
 * Turns a rope segment toward a top anchor every frame. When a collider on layer 9 enters its
 * trigger, it pushes the segment's Rigidbody2D away from that collider and plays the chain sound
 * if one is assigned.
 */
using FMODUnity;
using AlleNex.Utilities;
using UnityEngine;

namespace Assets._Scripts.InteractiveRope
{
    public class RopeCollision : MonoBehaviour
    {
        private Rigidbody2D _rb;

        [SerializeField] private Transform _topPoint;
        [SerializeField] private StudioEventEmitter _chainMovement;

        // Start is called before the first frame update
        void Start()
        {
            _rb = GetComponent<Rigidbody2D>();
        }

        // Update is called once per frame
        void Update()
        {
            var angle = Mathp.Angle360Between2Points(transform.position, _topPoint.position) + 90;
            transform.rotation = Quaternion.Euler(0,0, angle);
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.gameObject.layer == 9)
            {
                // The direction is normalized, so the push has the same strength of 100 whatever
                // the distance between the two objects.
                _rb.AddForce((transform.position - collider.transform.position).normalized * 100);
                if (_chainMovement != null)
                {
                    _chainMovement.Play();
                }
            }
        }
    }
}
