/*
 * Exposes a Player's controller map layout manager to PlayMaker. One action reads whether maps
 * load from the UserDataStore. The other toggles a rule set's enabled flag and can re-apply the
 * layout immediately.
 */
#pragma warning disable 1591
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.TooltipAttribute("If enabled, Controller Maps will be loaded from UserDataStore (if available) instead of from the Rewired Input Manager defaults. If no matching Controller Map is found in UserDataStore, the Rewired Input Manager default will be loaded. Note: The UserDataStore implementation must implement IControllerMapStore to be used.")]
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    public class RewiredPlayerLayoutManagerGetLoadFromUserDataStore : RewiredPlayerLayoutManagerGetBoolFsmStateAction {
    
        protected override bool defaultValue_everyFrame {
            get {
                return false;
            }
        }
    
        protected override void DoUpdate() {
            // Copies the current flag into the FSM bool each time DoUpdate runs.
            this.storeValue.Value = this.LayoutManager.loadFromUserDataStore;
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("If enabled, the rule set will be evaluated. Otherwise, it will be ignored.")]
    public class RewiredPlayerLayoutManagerRuleSetSetEnabled : RewiredPlayerLayoutManagerRuleSetSetBoolFsmStateAction {
    
        [HutongGames.PlayMaker.TooltipAttribute("If true, the change is applied to the Player\'s Controller Maps immediately. Otherwise, you must call Apply on the Layout Manager first.")]
        public HutongGames.PlayMaker.FsmBool apply;
    
        protected override bool defaultValue_everyFrame {
            get {
                return false;
            }
        }
    
        public override void Reset() {
            base.Reset();
            // Apply defaults to true, so a freshly reset action pushes the rule-set change to the
            // Controller Maps at once.
            this.apply = ((HutongGames.PlayMaker.FsmBool)(true));
        }
    
        protected override void DoUpdate() {
            Rewired.ControllerMapLayoutManager.RuleSet ruleSet = this.RuleSet;
            bool b = ruleSet.enabled;
            // Writes and re-applies only on a real change. With enabled already true and value
            // true, nothing happens. With value false, enabled is set to false and Apply is called
            // when apply is set.
            if ((this.value.Value != b)) {
                ruleSet.enabled = this.value.Value;
                if (this.apply.Value) {
                    this.LayoutManager.Apply();
                }
            }
        }
    }
}
