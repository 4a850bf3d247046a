/*
 * Gives PlayMaker access to a Player's controller map enabler. One action calls Apply, and the
 * other toggles a rule set's enabled flag and can apply it straight away.
 */
#pragma warning disable 1591
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.TooltipAttribute("Applies settings to Controller Maps in the Player. This must be called if you make changes to anything in Rule Sets in order for those changes to be applied to the Player\'s Controller Maps.")]
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    public class RewiredPlayerMapEnablerApply : RewiredPlayerMapEnablerFsmStateAction {
    
        protected override bool defaultValue_everyFrame {
            get {
                return false;
            }
        }
    
        protected override void DoUpdate() {
            // Apply carries rule-set edits over to the Player's Controller Maps; rule-set changes
            // made with apply off wait for this call.
            this.MapEnabler.Apply();
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("If enabled, the rule set will be evaluated. Otherwise, it will be ignored.")]
    public class RewiredPlayerMapEnablerRuleSetSetEnabled : RewiredPlayerMapEnablerRuleSetSetBoolFsmStateAction {
    
        [HutongGames.PlayMaker.TooltipAttribute("If true, the change is applied to the Player\'s Controller Maps immediately. Otherwise, you must call Apply on the Map Enabler first.")]
        public HutongGames.PlayMaker.FsmBool apply;
    
        protected override bool defaultValue_everyFrame {
            get {
                return false;
            }
        }
    
        public override void Reset() {
            base.Reset();
            this.apply = ((HutongGames.PlayMaker.FsmBool)(true));
        }
    
        protected override void DoUpdate() {
            Rewired.ControllerMapEnabler.RuleSet ruleSet = this.RuleSet;
            bool b = ruleSet.enabled;
            // Skips both the write and Apply when the requested state already matches, so repeated
            // runs with an unchanged value do not re-apply the maps.
            if ((this.value.Value != b)) {
                ruleSet.enabled = this.value.Value;
                // With apply false the rule set still changes, but the maps keep their old state
                // until Apply is called.
                if (this.apply.Value) {
                    this.MapEnabler.Apply();
                }
            }
        }
    }
}
