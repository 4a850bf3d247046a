/*
 * Bridges global ReInput queries into PlayMaker. Four actions gather the ids of players, all
 * players, connected joysticks or custom controllers into the base class's working list and then
 * hand it to UpdateStoreValue. The fifth action reads the last active controller type. It writes
 * that type and fires an event only when the type differs from the stored value.
 */
#pragma warning disable 1591
namespace Rewired.Integration.PlayMaker {
    using Rewired;
    
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets a collection of Player ids. Does not include the System Player.")]
    public class RewiredGetPlayerIds : GetIntArrayFsmStateAction {
    
        protected override bool defaultValue_everyFrame {
            get {
                return false;
            }
        }
    
        protected override void DoUpdate() {
            System.Collections.Generic.IList<Player> players = ReInput.players.Players;
            // A null collection is treated as empty, so the loop is skipped and UpdateStoreValue
            // still runs with whatever the working list holds.
            int playerCount = ((players != null) 
                        ? players.Count
                        : 0);
            for (int i = 0; (i < playerCount); i = (i + 1)) {
                // Ids are appended in the order of the Players list; for players with ids 0 and 1,
                // the list gains 0 then 1.
                this.workingList.Add(players[i].id);
            }
            this.UpdateStoreValue();
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.TooltipAttribute("Gets a collection of Player ids including the System Player.")]
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    public class RewiredGetAllPlayerIds : GetIntArrayFsmStateAction {
    
        protected override bool defaultValue_everyFrame {
            get {
                return false;
            }
        }
    
        protected override void DoUpdate() {
            // Reads AllPlayers rather than Players; otherwise this is the same loop as
            // RewiredGetPlayerIds.
            System.Collections.Generic.IList<Player> players = ReInput.players.AllPlayers;
            int playerCount = ((players != null) 
                        ? players.Count
                        : 0);
            for (int i = 0; (i < playerCount); i = (i + 1)) {
                this.workingList.Add(players[i].id);
            }
            this.UpdateStoreValue();
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.TooltipAttribute("Gets a collection of connected Joystick ids.")]
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    public class RewiredGetJoystickIds : GetIntArrayFsmStateAction {
    
        protected override bool defaultValue_everyFrame {
            get {
                return false;
            }
        }
    
        protected override void DoUpdate() {
            System.Collections.Generic.IList<Joystick> joysticks = ReInput.controllers.Joysticks;
            int joystickCount = ((joysticks != null) 
                        ? joysticks.Count
                        : 0);
            for (int i = 0; (i < joystickCount); i = (i + 1)) {
                // Joysticks are walked by index rather than enumerated, matching the other id
                // collectors.
                this.workingList.Add(joysticks[i].id);
            }
            this.UpdateStoreValue();
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets a collection of Custom Controller ids.")]
    public class RewiredGetCustomControllerIds : GetIntArrayFsmStateAction {
    
        protected override bool defaultValue_everyFrame {
            get {
                return false;
            }
        }
    
        protected override void DoUpdate() {
            System.Collections.Generic.IList<CustomController> controllers = ReInput.controllers.CustomControllers;
            int controllerCount = ((controllers != null) 
                        ? controllers.Count
                        : 0);
            for (int i = 0; (i < controllerCount); i = (i + 1)) {
                // Same null-safe collection pattern as the joystick action, applied to
                // CustomControllers.
                this.workingList.Add(controllers[i].id);
            }
            this.UpdateStoreValue();
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Get the last controller type that produced input.")]
    public class RewiredGetLastActiveControllerType : BaseFsmStateAction {
        
        [HutongGames.PlayMaker.UIHintAttribute(HutongGames.PlayMaker.UIHint.Variable)]
        [HutongGames.PlayMaker.TooltipAttribute("Store the result in an enum variable.")]
        [HutongGames.PlayMaker.ObjectTypeAttribute(typeof(ControllerType))]
        public HutongGames.PlayMaker.FsmEnum storeValue;
    
        [HutongGames.PlayMaker.TooltipAttribute("Event to send when the value changes.")]
        public HutongGames.PlayMaker.FsmEvent valueChangedEvent;
        
        public override void Reset() {
            base.Reset();
            this.storeValue = null;
        }
    
        protected override void DoUpdate() {
            // Queries the current type each time DoUpdate runs and passes it through the change
            // check below rather than storing it directly.
            this.UpdateStoreValue(ReInput.controllers.GetLastActiveControllerType());
        }
    
        protected void UpdateStoreValue(System.Enum newValue) {
            // Enum.Equals against the stored boxed value means an unset variable with a null Value
            // always counts as a change. The first run writes the type and sends
            // valueChangedEvent, and later runs with the same type do nothing.
            if( !newValue.Equals(this.storeValue.Value)) {
                this.storeValue.Value = newValue;
                this.TrySendEvent(this.valueChangedEvent);
            }
        }
    }
}
