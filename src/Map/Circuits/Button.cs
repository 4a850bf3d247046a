using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Map.Circuits
{
    /// <summary>
    /// Base of the circuit triggers. Penguins (layer 9) in the trigger drive the Manage hooks, and a
    /// subclass decides when energy is sent. The CircuitAnimator on this object fills the circuit on
    /// energy; once it is full the linked electric objects turn on, and once it empties they turn
    /// off.
    /// </summary>
    public abstract class Button : MonoBehaviour
    {
        // Initialized here because CircuitAnimator.Awake may subscribe before this Awake runs.
        public UnityEvent OnSendingEnergy = new UnityEvent();
        public UnityEvent OnStopSendingEnergy = new UnityEvent();

        [SerializeField] protected Animator _animator;
        [SerializeField] protected List<ElectricObject> _electricObject = new List<ElectricObject>();

        protected CircuitAnimator _circuitAnimator;
        protected bool _sendingEnergy;

        private int _penguinsInside;
        private bool _enabledOnce;

        protected virtual void Awake()
        {
            _circuitAnimator = GetComponent<CircuitAnimator>();
            _circuitAnimator.OnCircuitFinished.AddListener(CircuitFinished);
            _circuitAnimator.OnCircuitRestarted.AddListener(CircuitRestarted);
        }

        /// <summary>
        /// Re-enabling (a boss map switched back on) resets the button; the first enable does not.
        /// </summary>
        private void OnEnable()
        {
            if (_enabledOnce)
            {
                Reset();
            }
            _enabledOnce = true;
        }

        protected virtual void OnDestroy()
        {
            if (_circuitAnimator == null)
            {
                return;
            }
            _circuitAnimator.OnCircuitFinished.RemoveListener(CircuitFinished);
            _circuitAnimator.OnCircuitRestarted.RemoveListener(CircuitRestarted);
        }

        protected virtual void Reset()
        {
            _penguinsInside = 0;
        }

        protected void SendEnergy()
        {
            if (_animator != null)
            {
                _animator.Play("Pressed");
            }
            OnSendingEnergy?.Invoke();
        }

        protected virtual void StopSendingEnergy()
        {
            _sendingEnergy = false;
            if (_animator != null)
            {
                _animator.Play("Unpressed");
            }
            OnStopSendingEnergy?.Invoke();
        }

        protected virtual void CircuitFinished()
        {
            foreach (ElectricObject electricObject in _electricObject)
            {
                if (electricObject != null)
                {
                    electricObject.TurnOn();
                }
            }
        }

        protected virtual void CircuitRestarted()
        {
            foreach (ElectricObject electricObject in _electricObject)
            {
                if (electricObject != null)
                {
                    electricObject.TurnOff();
                }
            }
        }

        protected virtual void ManageOnTriggerEnter()
        {
        }

        protected virtual void ManageOnTriggerStay()
        {
        }

        protected virtual void ManageOnTriggerExit()
        {
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer != 9) return;
            _penguinsInside++;
            ManageOnTriggerEnter();
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            if (collision.gameObject.layer != 9) return;
            ManageOnTriggerStay();
        }

        /// <summary>
        /// Exit is reported only when the last penguin leaves, so a pressure button stays held while
        /// the other penguin is still on it.
        /// </summary>
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.gameObject.layer != 9) return;
            if (_penguinsInside > 0)
            {
                _penguinsInside--;
            }
            if (_penguinsInside == 0)
            {
                ManageOnTriggerExit();
            }
        }
    }
}
