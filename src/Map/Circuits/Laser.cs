/*
 * A timed button fired by a beam. Every frame, two parallel rays from the left and right emitters
 * set the beam's length to the nearest obstacle and move the hit particles to its end. A collider
 * on layer 9 in either ray presses the button once, switching the beam to its disabled look and
 * sending energy, until a circuit restart re-arms it.
 */
using System.Collections;
using AlleNex.Utilities;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Map.Circuits
{
    public class Laser : TimedButton
    {
        [SerializeField] private GameObject _laser;
        [SerializeField] private GameObject _laserHitParticles;
        [SerializeField] private Transform _laserLeft;
        [SerializeField] private Transform _laserRight;
        [SerializeField] private SpriteRenderer _laserRenderer;
        [SerializeField] private Sprite _activeSprite;
        [SerializeField] private Sprite _disabledSprite;
        [SerializeField] private Light2D _light;
        [SerializeField] private Color _activeColor;
        [SerializeField] private Color _disabledColor;
        [SerializeField] private float _maxDistance;

        /// <summary>
        /// Local y of the beam at start, added to the beam length to place the hit particles in the
        /// same local space.
        /// </summary>
        private float _offset;
        protected override void Start()
        {
            base.Start();
            _offset = _laser.transform.localPosition.y;
        }
        
        // Update is called once per frame
        void Update()
        {
            SetLaserSize();
        }

        private void SetLaserSize()
        {
            // These layers are removed from the mask with ~, so the rays pass through objects on
            // them and stop on everything else.
            LayerMask passThroughLayers = LayerMask.GetMask(
                "Button",
                "CameraCollider",
                "NPC",
                "Music");
            RaycastHit2D leftHit = Physics2D.Raycast(_laserLeft.position, transform.up, _maxDistance, ~passThroughLayers);
            RaycastHit2D rightHit = Physics2D.Raycast(_laserRight.position, transform.up, _maxDistance, ~passThroughLayers);

            Vector3 scale = _laser.transform.localScale;
            Vector3 hitPosition = _laserHitParticles.transform.localPosition;
            
            // With two hits the shorter distance wins; for example, left at 3 and right at 5 gives
            // a length of 3 and particles at 3 plus the offset. The layer check still looks at
            // both rays, so layer 9 on the longer ray also counts.
            if (leftHit.collider != null && rightHit.collider != null)
            {
                scale.y = Vector3.Distance(_laserLeft.position, leftHit.point) <
                                Vector3.Distance(_laserRight.position, rightHit.point)
                    ? leftHit.distance
                    : rightHit.distance;
                _laser.transform.localScale = scale;
                hitPosition.y = (scale.y + _offset);
                _laserHitParticles.transform.localPosition = hitPosition;
                
                if (leftHit.collider.gameObject.layer == 9 || rightHit.collider.gameObject.layer == 9)
                {
                    CollideWithPlayer();
                }
            }
            else if (leftHit.collider != null)
            {
                scale.y = leftHit.distance;
                _laser.transform.localScale = scale;
                hitPosition.y = (scale.y + _offset);
                _laserHitParticles.transform.localPosition = hitPosition;
                
                if (leftHit.collider.gameObject.layer == 9)
                {
                    CollideWithPlayer();
                }
            }
            else if (rightHit.collider != null)
            {
                scale.y = rightHit.distance;
                _laser.transform.localScale = scale;
                hitPosition.y = (scale.y + _offset);
                _laserHitParticles.transform.localPosition = hitPosition;
                
                if (rightHit.collider.gameObject.layer == 9)
                {
                    CollideWithPlayer();
                }
            }
            else
            {
                // With no hit in range, the beam runs to its full _maxDistance.
                scale.y = _maxDistance;
                _laser.transform.localScale = scale;
                hitPosition.y = (scale.y + _offset);
                _laserHitParticles.transform.localPosition = hitPosition;
            }
        }

        /// <summary>
        /// The _ableToPress guard makes this act once per arming, even though Update calls it every
        /// frame while the contact lasts.
        /// </summary>
        private void CollideWithPlayer()
        {
            if (!_ableToPress)
            {
                return;
            }
            _laserRenderer.sprite = _disabledSprite;
            _light.color = _disabledColor;
            var scale = _laser.transform.localScale;
            _laser.transform.localScale = scale;
            _sendingEnergy = true;
            _ableToPress = false;
            SendEnergy();
        }

        /// <summary>
        /// Plays "Pressed" and then starts StartLaser. StartCoroutine runs that body up to its
        /// yield at once, so the base restart and "Unpressed" both happen within this call, before
        /// the active sprite and colour are restored.
        /// </summary>
        protected override void CircuitRestarted()
        {
            if (_animator != null)
            {
                _animator.Play("Pressed");
            }
            StartCoroutine(StartLaser());
            _laserRenderer.sprite = _activeSprite;
            _light.color = _activeColor;
        }

        private IEnumerator StartLaser()
        {
            base.CircuitRestarted();
            _ableToPress = true;
            if (_animator != null)
            {
                _animator.Play("Unpressed");
            }
            yield return null;
        }

        /// <summary>
        /// Editor view of both rays, drawn 100 units long regardless of _maxDistance.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawRay(_laserLeft.position, transform.up * 100);
            
            Gizmos.color = Color.black;
            Gizmos.DrawRay(_laserRight.position, transform.up * 100);
        }
    }
}
