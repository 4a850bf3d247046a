/*
 * Animates a circuit's fill and particle emission as its Button starts and stops sending energy.
 * Awake subscribes TurnOn and TurnOff to the button's events. Each jumps straight to full or empty
 * when its time is zero; otherwise it runs a coroutine that steps the fill every frame, raising
 * OnCircuitFinished or OnCircuitRestarted at the end. The _switchedOn and _switchedOff flags turn
 * repeated calls in the same direction into no-ops, and ForceTurnOn and ForceTurnOff set an end
 * state directly.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using AlleNex.Utilities;
using UnityEngine.Serialization;
using _Scripts.Circuits;

namespace Map.Circuits
{
    public class CircuitAnimator : MonoBehaviour
    {
        /// <summary>
        /// Zero makes the matching transition instant; any other value is its length in seconds.
        /// </summary>
        [SerializeField] private float _switchOnTime = 0;
        [SerializeField] private float _switchOffTime = 0;
        [SerializeField] private CircuitCreator _circuit;
        [SerializeField] private ParticleSystem _particles;
        /// <summary>
        /// x is the emission rate of an empty circuit and y the rate of a full one; Start
        /// overwrites y from the circuit length when the circuit has points.
        /// </summary>
        [SerializeField] private Vector2 _particleEmission;

        private float _circuitDistance;
        private Button _button;

        public UnityEvent OnCircuitFinished = new UnityEvent();
        public UnityEvent OnCircuitRestarted = new UnityEvent();

        private bool _switchedOn = false;
        private bool _switchedOff = false;

        private bool _particlesNull;

        private Coroutine _turnOnCoroutine;
        private Coroutine _turnOffCoroutine;

        private void Awake()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }
            _button.OnSendingEnergy.AddListener(TurnOn);
            _button.OnStopSendingEnergy.AddListener(TurnOff);

            _particlesNull = _particles == null;
        }

        private void Start()
        {
            // The fill starts empty until the button first sends energy.
            _circuit.UpdateFill(0);
            if (_circuit.CircuitPoints.Count > 0)
            {
                CalculateDistance();
            }
        }

        /// <summary>
        /// Sums the segment lengths of the circuit polyline, where the first step measures point 0
        /// against itself and adds nothing. Example: points at (0,0), (3,0) and (3,4) give 0 + 3 +
        /// 4 = 7, so the full emission rate becomes 7000. The sum is never reset, and only Start
        /// calls this.
        /// </summary>
        private void CalculateDistance()
        {
            Vector3 previousPos = _circuit.CircuitPoints[0].position;
            foreach (Transform point in _circuit.CircuitPoints)
            {
                _circuitDistance += Vector3.Distance(previousPos, point.position);
                previousPos = point.position;
            }
            _particleEmission.y = (_circuitDistance * 1000);
        }

        private void OnDestroy()
        {
            OnCircuitFinished.RemoveAllListeners();
            if (_button == null)
            {
                return;
            }
            _button.OnSendingEnergy.RemoveListener(TurnOn);
            _button.OnStopSendingEnergy.RemoveListener(TurnOff);
        }


        /// <summary>
        /// Clearing _switchedOff re-arms TurnOff, so on and off can alternate while repeated on
        /// signals are ignored.
        /// </summary>
        private void TurnOn()
        {
            if (_switchedOn)
            {
                return;
            }
            _switchedOn = true;
            _switchedOff = false;
            // A timed emptying still running would fight the fill and raise OnCircuitRestarted.
            if (_turnOffCoroutine != null)
            {
                StopCoroutine(_turnOffCoroutine);
            }
            if (_switchOnTime != 0)
            {
                if (_turnOnCoroutine != null)
                {
                    StopCoroutine(_turnOnCoroutine);
                }
                _turnOnCoroutine = StartCoroutine(TurnOnAnimation());
                return;
            }
            // Instant path: full fill and the full emission rate in one step, then the finished
            // event within the same call.
            _circuit.UpdateFill(1);
            if (!_particlesNull)
            {
                _particles.Play();
                var emission = _particles.emission;
                var emissionMin = emission.rateOverTime;
                emissionMin.constant = _particleEmission.y; 
                emission.rateOverTime = emissionMin;
            }

            OnCircuitFinished?.Invoke();
        }

        /// <summary>
        /// Counts elapsed time up to _switchOnTime, remaps it and uses the result both as the fill
        /// and as the Lerp factor from the empty to the full emission rate. Example: with x 10, y
        /// 7000 and a value of 0.5, the rate is 3505. The finished event fires only if the loop
        /// completes, so a TurnOff that stops this coroutine suppresses it.
        /// </summary>
        private IEnumerator TurnOnAnimation()
        {
            float time = 0;
            _circuit.TurnFlip(false);
            StartCoroutine(WaitOneFrameForEnablingParticles());
            while (time < _switchOnTime)
            {
                time += Time.deltaTime;
                var value = time.Remap(0, _switchOnTime);
                _circuit.UpdateFill(value);
                if (!_particlesNull)
                {
                    var emission = _particles.emission;
                    var emissionMin = emission.rateOverTime;
                    emissionMin.constant = Mathf.Lerp(_particleEmission.x, _particleEmission.y, value);
                    emission.rateOverTime = emissionMin;
                    
                }
                yield return null;
            }
            OnCircuitFinished?.Invoke();
        }

        private IEnumerator WaitOneFrameForEnablingParticles()
        {
            yield return new WaitForEndOfFrame();
            if (!_particlesNull)
            {
                _particles.Play();
            }
        }

        private void TurnOff()
        {
            if (_switchedOff)
            {
                return;
            }
            _switchedOff = true;
            _switchedOn = false;
            // A timed fill still running would fight the emptying and raise OnCircuitFinished.
            if (_turnOnCoroutine != null)
            {
                StopCoroutine(_turnOnCoroutine);
            }
            if (_switchOffTime != 0)
            {
                if (_turnOffCoroutine != null)
                {
                    StopCoroutine(_turnOffCoroutine);
                }
                _turnOffCoroutine = StartCoroutine(TurnOffAnimation());
                return;
            }
            _circuit.UpdateFill(0);
            if (!_particlesNull)
            {
                _particles.Stop();
            }
            OnCircuitRestarted?.Invoke();
        }

        /// <summary>
        /// Mirrors TurnOnAnimation, counting down from _switchOffTime and lerping from the full
        /// rate back to the empty one. Mathf.Lerp clamps its factor, so the overshoot on the last
        /// frame cannot push the rate outside the x to y range.
        /// </summary>
        private IEnumerator TurnOffAnimation()
        {
            float time = _switchOffTime;
            _circuit.TurnFlip(true);
            // Runs until time drops below zero, so the last frame draws a value just past the
            // empty end.
            while (time >= 0)
            {
                time -= Time.deltaTime;
                var value = time.Remap(0, _switchOffTime);
                _circuit.UpdateFill(value);
                if (!_particlesNull)
                {
                    var emission = _particles.emission;
                    var emissionMin = emission.rateOverTime;
                    emissionMin.constant = Mathf.Lerp(_particleEmission.y, _particleEmission.x, value);
                    emission.rateOverTime = emissionMin;
                }
                yield return null;
            }

            if (!_particlesNull)
            {
                _particles.Stop();
            }
            OnCircuitRestarted?.Invoke();
        }

        /// <summary>
        /// Jumps to full fill and full emission without raising OnCircuitFinished and without
        /// touching _switchedOn or _switchedOff, so later TurnOn and TurnOff calls are still
        /// filtered by the last regular call. StopAllCoroutines also halts any running fill, empty
        /// or pending particle start.
        /// </summary>
        public void ForceTurnOn()
        {
            StopAllCoroutines();
            if (!_particlesNull)
            {
                _particles.Play();
                var emission = _particles.emission;
                var emissionMin = emission.rateOverTime;
                emissionMin.constant = _particleEmission.y;
                emission.rateOverTime = emissionMin;
            }
            _circuit.UpdateFill(1);
        }

        /// <summary>
        /// Raises OnCircuitRestarted before the fill is cleared, so listeners run while the fill
        /// still holds its previous value; the switch flags are left unchanged here as well.
        /// </summary>
        public void ForceTurnOff()
        {
            StopAllCoroutines();
            OnCircuitRestarted?.Invoke();
            if (!_particlesNull)
            {
                _particles.Stop();
            }
            _circuit.UpdateFill(0);
        }
    }
}
