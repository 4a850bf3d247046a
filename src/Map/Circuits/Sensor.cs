/*
 * A timed button that can be chained. When this sensor's circuit finishes, it enables the next
 * sensor, and once that one is reached this sensor's circuit is forced full. If the next sensor is
 * turned off while the chain is live, this sensor reverts to its initial state and forces its own
 * circuit off.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Map.Circuits
{
    public class Sensor : TimedButton
    {
        [SerializeField] private Sensor _nextSensor;
        [SerializeField] private bool _active;
        [SerializeField] private SpriteRenderer _renderer;
        [SerializeField] private Sprite _enabledSprite;
        [SerializeField] private Sprite _activatedSprite;
        [SerializeField] private Sprite _disabledSprite;
        [SerializeField] private Light2D _light;
        [SerializeField] private Color _enabledColor;
        [SerializeField] private Color _activatedColor;

        private bool _sensorReached;
        private bool _nextActivated;
        /// <summary>
        /// The serialized _active value captured in Awake, restored by Reset and by restarts.
        /// </summary>
        private bool _initialActive;

        /// <summary>
        /// The light colour always goes back to the enabled colour, which undoes the activated
        /// colour set on entry.
        /// </summary>
        public void SetActive(bool value)
        {
            _active = value;
            _renderer.sprite = value ? _enabledSprite : _disabledSprite;
            _light.enabled = value;
            _light.color = _enabledColor;
        }

        protected override void Awake()
        {
            base.Awake();
            _initialActive = _active;
        }

        protected override void Start()
        {
            base.Start();
            _renderer.sprite = _active ? _enabledSprite : _disabledSprite;
            _light.enabled = _active;
            _light.color = _enabledColor;
        }
        
        protected override void Reset()
        {
            base.Reset();
            RestartSensor();
            SetActive(_initialActive);
        }
        
        /// <summary>
        /// Example with A chained to B: A finishes and enables B. Once B is entered, its
        /// _sensorReached makes A force its circuit full every frame, and if B is later disabled, A
        /// restores itself and empties its circuit.
        /// </summary>
        private void Update()
        {
            if (_nextSensor == null)
            {
                return;
            }

            if (!_nextActivated)
            {
                return;
            }

            if (!_nextSensor._active)
            {
                _nextActivated = false;
                SetActive(_initialActive);
                _sensorReached = false;
                RestartSensor();
            }
            
            if (_nextSensor._sensorReached)
            {
                _circuitAnimator.ForceTurnOn();
            }
            
        }

        private void RestartSensor()
        {
             _circuitAnimator.ForceTurnOff();
             _sendingEnergy = false;
             _ableToPress = true;
        }

        protected override void CircuitFinished()
        {
            base.CircuitFinished();
            // With no electric objects, no finished-movement event will ever call
            // ElectricObjectFinished, so energy is stopped here instead.
            if (_electricObject.Count == 0)
            {
                StopSendingEnergy();
            }
            if (_nextSensor == null)
            {
                return;
            }
            _nextSensor.SetActive(true);
            _nextActivated = true;
        }

        protected override void CircuitRestarted()
        {
            base.CircuitRestarted();
            SetActive(_initialActive);
            _sensorReached = false;
            if (_nextSensor == null)
            {
                return;
            }
            // Disabling the successor while _nextActivated is still set lets Update take its
            // revert path on a later frame.
            _nextSensor.SetActive(false);
        }

        protected override void ManageOnTriggerEnter()
        {
            // Inactive sensors ignore contact; an active one records the reach and then uses the
            // one-shot press from TimedButton.
            if (!_active)
            {
                return;
            }
            _sensorReached = true;
            _renderer.sprite = _activatedSprite;
            _light.color = _activatedColor;
            base.ManageOnTriggerEnter();
        }
    }
}
