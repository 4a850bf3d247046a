/*
 * Provides seven PlayMaker actions, each copying one float from the FSM onto a single
 * InputBehavior property of a Player. The properties are the button dead zone, the double-press
 * speed, the short- and long-press times and their expiry windows, and the button-down buffer. The
 * target InputBehavior comes from the shared base action's Behavior property. Every action resets
 * its value to 0 and, when DoUpdate runs, writes the current FSM float straight through without
 * clamping or checking it.
 */
#pragma warning disable 1591
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Set the value of InputBehavior.buttonDeadZone for a Player.")]
    public class RewiredPlayerInputBehaviorSetButtonDeadZone : RewiredPlayerInputBehaviorFsmStateAction {
    
        [HutongGames.PlayMaker.RequiredFieldAttribute()]
        [HutongGames.PlayMaker.TooltipAttribute("Set the value.")]
        public HutongGames.PlayMaker.FsmFloat value;
    
        public override void Reset() {
            base.Reset();
            // Reset yields 0 as the default, so an action left unconfigured writes 0 to the dead
            // zone on its first update.
            this.value = ((HutongGames.PlayMaker.FsmFloat)(0));
        }
    
        protected override void DoUpdate() {
            // A null Behavior ends the update without touching anything, so the action does
            // nothing rather than throwing.
            if ((this.Behavior == null)) {
                return;
            }
            // The FSM value is read on every DoUpdate, so a variable changed elsewhere is picked
            // up the next time the action runs. For example, 0.25 in value sets buttonDeadZone to
            // 0.25.
            this.Behavior.buttonDeadZone = this.value.Value;
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Set the value of InputBehavior.buttonDoublePressSpeed for a Player.")]
    public class RewiredPlayerInputBehaviorSetButtonDoublePressSpeed : RewiredPlayerInputBehaviorFsmStateAction {
    
        [HutongGames.PlayMaker.TooltipAttribute("Set the value.")]
        [HutongGames.PlayMaker.RequiredFieldAttribute()]
        public HutongGames.PlayMaker.FsmFloat value;
    
        public override void Reset() {
            base.Reset();
            this.value = ((HutongGames.PlayMaker.FsmFloat)(0));
        }
    
        protected override void DoUpdate() {
            if ((this.Behavior == null)) {
                return;
            }
            // Same pattern as the dead-zone action: a value of 0.3 is assigned unchanged to
            // buttonDoublePressSpeed.
            this.Behavior.buttonDoublePressSpeed = this.value.Value;
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Set the value of InputBehavior.buttonShortPressTime for a Player.")]
    public class RewiredPlayerInputBehaviorSetButtonShortPressTime : RewiredPlayerInputBehaviorFsmStateAction {
    
        [HutongGames.PlayMaker.TooltipAttribute("Set the value.")]
        [HutongGames.PlayMaker.RequiredFieldAttribute()]
        public HutongGames.PlayMaker.FsmFloat value;
    
        public override void Reset() {
            base.Reset();
            this.value = ((HutongGames.PlayMaker.FsmFloat)(0));
        }
    
        protected override void DoUpdate() {
            if ((this.Behavior == null)) {
                return;
            }
            // No relation to the long-press time is enforced here; each timing property is written
            // independently.
            this.Behavior.buttonShortPressTime = this.value.Value;
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Set the value of InputBehavior.buttonShortPressExpiresIn for a Player.")]
    public class RewiredPlayerInputBehaviorSetButtonShortPressExpiresIn : RewiredPlayerInputBehaviorFsmStateAction {
    
        [HutongGames.PlayMaker.RequiredFieldAttribute()]
        [HutongGames.PlayMaker.TooltipAttribute("Set the value.")]
        public HutongGames.PlayMaker.FsmFloat value;
    
        public override void Reset() {
            base.Reset();
            this.value = ((HutongGames.PlayMaker.FsmFloat)(0));
        }
    
        protected override void DoUpdate() {
            if ((this.Behavior == null)) {
                return;
            }
            // Written as given. A negative or zero FSM value passes through unchanged because no
            // range check is made.
            this.Behavior.buttonShortPressExpiresIn = this.value.Value;
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Set the value of InputBehavior.buttonLongPressTime for a Player.")]
    public class RewiredPlayerInputBehaviorSetButtonLongPressTime : RewiredPlayerInputBehaviorFsmStateAction {
    
        [HutongGames.PlayMaker.RequiredFieldAttribute()]
        [HutongGames.PlayMaker.TooltipAttribute("Set the value.")]
        public HutongGames.PlayMaker.FsmFloat value;
    
        public override void Reset() {
            base.Reset();
            this.value = ((HutongGames.PlayMaker.FsmFloat)(0));
        }
    
        protected override void DoUpdate() {
            if ((this.Behavior == null)) {
                return;
            }
            // Reads the float at update time, so binding value to an FSM variable lets the
            // long-press time follow it.
            this.Behavior.buttonLongPressTime = this.value.Value;
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Set the value of InputBehavior.buttonLongPressExpiresIn for a Player.")]
    public class RewiredPlayerInputBehaviorSetButtonLongPressExpiresIn : RewiredPlayerInputBehaviorFsmStateAction {
    
        [HutongGames.PlayMaker.RequiredFieldAttribute()]
        [HutongGames.PlayMaker.TooltipAttribute("Set the value.")]
        public HutongGames.PlayMaker.FsmFloat value;
    
        public override void Reset() {
            base.Reset();
            this.value = ((HutongGames.PlayMaker.FsmFloat)(0));
        }
    
        protected override void DoUpdate() {
            if ((this.Behavior == null)) {
                return;
            }
            this.Behavior.buttonLongPressExpiresIn = this.value.Value;
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Set the value of InputBehavior.buttonDownBuffer for a Player.")]
    public class RewiredPlayerInputBehaviorSetButtonDownBuffer : RewiredPlayerInputBehaviorFsmStateAction {
    
        [HutongGames.PlayMaker.RequiredFieldAttribute()]
        [HutongGames.PlayMaker.TooltipAttribute("Set the value.")]
        public HutongGames.PlayMaker.FsmFloat value;
    
        public override void Reset() {
            base.Reset();
            this.value = ((HutongGames.PlayMaker.FsmFloat)(0));
        }
    
        protected override void DoUpdate() {
            if ((this.Behavior == null)) {
                return;
            }
            // Last of the seven setters; it differs from the others only in the target property.
            this.Behavior.buttonDownBuffer = this.value.Value;
        }
    }
}
