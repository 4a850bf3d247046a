/*
 * A PlayMaker action that writes the chosen ModifierKey into the first modifier slot,
 * modifierKey1, of the inherited aem. By default it applies once on state entry and then finishes.
 */
namespace Rewired.Integration.PlayMaker {
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("Rewired")]
    [Tooltip("Sets the first keyboard modifier key.")]
    public class RewiredActionElementMapSetModifierKey1 : RewiredActionElementMapFsmStateAction {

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
            // Only the first slot is changed. The second and third slots are set by the two
            // matching actions.
            this.aem.modifierKey1 = (ModifierKey)this.value.Value;
        }
    }
}
