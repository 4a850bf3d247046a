/*
 * Button that toggles energy on each trigger entry and ignores entries for 0.8 seconds after a
 * toggle; staying in or leaving the trigger changes nothing.
 */
using System.Collections;
using UnityEngine;

namespace Map.Circuits
{
    public class SwitchButton : Button
    {
        private bool _ableToPress = true;

        /// <summary>
        /// A single WaitForSeconds built in Start and reused by every cooldown coroutine.
        /// </summary>
        private WaitForSeconds _switchButtonCooldown;

        private void Start()
        {
            _switchButtonCooldown = new WaitForSeconds(0.8f);
        }

        protected override void ManageOnTriggerEnter()
        {
            if (!_ableToPress)
            {
                return;
            }
            // The cooldown starts before the toggle, so a second entry within those 0.8 seconds
            // cannot flip the state back.
            _ableToPress = false;
            StartCoroutine(PressButtonCd());
            if (_sendingEnergy)
            {
                _sendingEnergy = false;
                StopSendingEnergy();
            }
            else
            {
                _sendingEnergy = true;
                SendEnergy();
            }
        }

        private IEnumerator PressButtonCd()
        {
            yield return _switchButtonCooldown;
            _ableToPress = true;
        }

        protected override void ManageOnTriggerStay()
        {
            
        }

        protected override void ManageOnTriggerExit()
        {
            
        }
    }
}
