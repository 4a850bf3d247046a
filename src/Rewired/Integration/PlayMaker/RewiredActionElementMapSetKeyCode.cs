/*
 * A PlayMaker action that writes a UnityEngine.KeyCode into the keyCode of the inherited aem. By
 * default it applies once on state entry and then finishes. A sibling action sets keyboardKeyCode
 * from a Rewired.KeyboardKeyCode instead.
 */
namespace Rewired.Integration.PlayMaker {
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("Rewired")]
    [Tooltip("Sets the keyboard key code. Only used for keyboard bindings. Returns UnityEngine.KeyCode value.")]
    public class RewiredActionElementMapSetKeyCode : RewiredActionElementMapFsmStateAction {
        
        [RequiredField]
        [Tooltip("The value to set.")]
        [ObjectType(typeof(UnityEngine.KeyCode))]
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
            // The cast must be to UnityEngine.KeyCode to match the ObjectType given for value.
            this.aem.keyCode = (UnityEngine.KeyCode)this.value.Value;
        }
    }
}
