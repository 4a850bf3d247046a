/*
 * A PlayMaker action that writes a Rewired KeyboardKeyCode into the keyboardKeyCode of the
 * inherited aem. By default it applies once on state entry and then finishes. The sibling action
 * sets keyCode from a UnityEngine.KeyCode instead.
 */
namespace Rewired.Integration.PlayMaker {
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("Rewired")]
    [Tooltip("Sets the keyboard key code. Only used for keyboard bindings. Returns Rewired.KeyboardKeyCode value.")]
    public class RewiredActionElementMapSetKeyboardKeyCode : RewiredActionElementMapFsmStateAction {
        
        [RequiredField]
        [Tooltip("The value to set.")]
        [ObjectType(typeof(KeyboardKeyCode))]
        public FsmEnum value;

        /// <summary>
        /// False makes the write happen once in OnEnter, followed by Finish.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return false; } }

        public override void Reset() {
            base.Reset();
            this.value = null;
        }

        protected override void DoUpdate() {
            // The cast to KeyboardKeyCode matches the ObjectType given for value.
            this.aem.keyboardKeyCode = (KeyboardKeyCode)this.value.Value;
        }
    }
}
