/*
 * A PlayMaker action that writes the chosen Pole into the axisContribution of the inherited aem.
 * Because it turns the per-frame default off, it runs once on state entry and then finishes.
 */
namespace Rewired.Integration.PlayMaker {
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("Rewired")]
    [Tooltip("Sets the axis contribution of the axis.")]
    public class RewiredActionElementMapSetAxisContribution : RewiredActionElementMapFsmStateAction {
        
        [RequiredField]
        [Tooltip("The value to set.")]
        [ObjectType(typeof(Pole))]
        public FsmEnum value;

        /// <summary>
        /// A false value makes OnEnter perform the write and call Finish, rather than repeating it
        /// in OnUpdate.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return false; } }

        public override void Reset() {
            base.Reset();
            this.value = null;
        }

        protected override void DoUpdate() {
            // The enum held by the FsmEnum is cast to Pole, the type named in ObjectType.
            this.aem.axisContribution = (Pole)this.value.Value;
        }
    }
}
