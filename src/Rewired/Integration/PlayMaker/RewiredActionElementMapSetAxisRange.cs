/*
 * A PlayMaker action that writes the chosen AxisRange into the axisRange of the inherited aem. By
 * default it applies once on state entry and then finishes.
 */
namespace Rewired.Integration.PlayMaker {
    using UnityEngine;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("Rewired")]
    [Tooltip("Sets the range of the axis.")]
    public class RewiredActionElementMapSetAxisRange : RewiredActionElementMapFsmStateAction {
        
        [RequiredField]
        [Tooltip("The value to set.")]
        [ObjectType(typeof(AxisRange))]
        public FsmEnum value;

        /// <summary>
        /// Returning false selects one-shot mode: OnEnter writes the value and finishes, and
        /// OnUpdate does nothing.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return false; } }

        public override void Reset() {
            base.Reset();
            this.value = null;
        }

        protected override void DoUpdate() {
            // The enum held by the FsmEnum is cast to AxisRange, the type named in ObjectType.
            this.aem.axisRange = (AxisRange)this.value.Value;
        }
    }
}
