/*
 * Button that stays on only while something is inside its trigger: enter starts sending energy,
 * stay re-sends while the flag is set, and exit stops it.
 */
using UnityEngine;

namespace Map.Circuits
{
    public class PressureButton : Button
    {
        protected override void ManageOnTriggerEnter()
        {
            _sendingEnergy = true;
            SendEnergy();
        }

        protected override void ManageOnTriggerStay()
        {
            if (_sendingEnergy)
            {
                SendEnergy();
            }
        }

        protected override void ManageOnTriggerExit()
        {
            _sendingEnergy = false;
            StopSendingEnergy();
        }
    }
}
