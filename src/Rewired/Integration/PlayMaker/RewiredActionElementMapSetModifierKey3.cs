/*
 * A PlayMaker action that writes the chosen ModifierKey into the third modifier slot,
 * modifierKey3, of the inherited aem. By default it applies once on state entry and then finishes.
 */
namespace Rewired.Integration.PlayMaker {
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("Rewired")]
    [Tooltip("Sets the third keyboard modifier key.")]
    public class RewiredActionElementMapSetModifierKey3 : RewiredActionElementMapFsmStateAction {
        
        [RequiredField]
        [Tooltip("The value to set.")]
        [ObjectType(typeof(ModifierKey))]
        public FsmEnum value;

        /// <summary>
        /// False makes OnEnter perform the single write and finish.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return false; } }

        public override void Reset() {
            base.Reset();
            this.value = null;
        }

        protected override void DoUpdate() {
            // Only the third slot is changed. The first and second slots are set by the two
            // matching actions.
            this.aem.modifierKey3 = (ModifierKey)this.value.Value;
        }
    }
}
