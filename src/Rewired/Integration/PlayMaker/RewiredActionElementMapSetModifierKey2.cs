/*
 * A PlayMaker action that writes the chosen ModifierKey into the second modifier slot,
 * modifierKey2, of the inherited aem. By default it applies once on state entry and then finishes.
 */
namespace Rewired.Integration.PlayMaker {
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("Rewired")]
    [Tooltip("Sets the second keyboard modifier key.")]
    public class RewiredActionElementMapSetModifierKey2 : RewiredActionElementMapFsmStateAction {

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
            // Only the second slot is changed. The first and third slots are set by the two
            // matching actions.
            this.aem.modifierKey2 = (ModifierKey)this.value.Value;
        }
    }
}
