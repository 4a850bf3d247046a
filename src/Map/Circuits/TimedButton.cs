/*
 * A button pressed once per arming: entering the trigger sends energy and disarms it. Energy stops
 * when an electric object reports it has finished moving or when the button is reset.
 * CircuitRestarted re-arms it and shows the "Unpressed" animation, while stay and exit do nothing.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;

namespace Map.Circuits
{
    public class TimedButton : Button
    {
        [SerializeField] private TimedButtonVisible visible;

        protected bool _ableToPress = true;

        protected virtual void Start()
        {
            if (visible != null)
            {
                visible.animator = _animator;
            }
            // Null entries in _electricObject are skipped here and in OnDestroy, so subscribing
            // and unsubscribing cover the same objects.
            foreach (var electricObject
                     in _electricObject.Where(electricObject => electricObject != null))
            {
                electricObject.ElectricObjectFinishedMovement.AddListener(ElectricObjectFinished);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var electricObject
                     in _electricObject.Where(electricObject => electricObject != null))
            {
                electricObject.ElectricObjectFinishedMovement.RemoveListener(ElectricObjectFinished);
            }
        }

        protected override void Reset()
        {
            base.Reset();
            StopSendingEnergy();
            CircuitRestarted();
            _sendingEnergy = false;
        }

        protected virtual void ElectricObjectFinished()
        {
            StopSendingEnergy();
        }

        /// <summary>
        /// Only raises OnStopSendingEnergy; it does not call the base version.
        /// </summary>
        protected override void StopSendingEnergy()
        {
            OnStopSendingEnergy?.Invoke();
        }

        protected override void CircuitRestarted()
        {
            base.CircuitRestarted();
            _ableToPress = true;
            if (_animator != null)
            {
                _animator.Play("Unpressed");
            }
        }

        protected override void ManageOnTriggerEnter()
        {
            if (!_ableToPress)
            {
                return;
            }
            _sendingEnergy = true;
            _ableToPress = false;
            
            SendEnergy();
        }

        protected override void ManageOnTriggerStay()
        {
        }

        protected override void ManageOnTriggerExit()
        {
        }
    }
}
