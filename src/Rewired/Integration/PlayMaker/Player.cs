/*
 * Turns Rewired controller assignment callbacks for a Player into PlayMaker FSM events. Each
 * action subscribes a handler to the Player's controller-added or controller-removed event in
 * Awake. The handler records the controller's id and type into FSM variables and raises a flag,
 * and DoUpdate later sends the configured FSM event and clears that flag. The two classes differ
 * only in which Rewired event they listen to. The variables are written at callback time, while
 * the event goes out only when DoUpdate next runs.
 */
#pragma warning disable 1591
namespace Rewired.Integration.PlayMaker {
    using Rewired;
    
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Event triggered when a controller is assigned to this Player.")]
    public class RewiredPlayerControllerAddedEvent : RewiredPlayerFsmStateAction {
    
        [HutongGames.PlayMaker.UIHintAttribute(HutongGames.PlayMaker.UIHint.Variable)]
        [HutongGames.PlayMaker.TooltipAttribute("Store the result in an int variable.")]
        public HutongGames.PlayMaker.FsmInt storeControllerId = -1;
    
        [HutongGames.PlayMaker.TooltipAttribute("Store the result in an enum variable.")]
        [HutongGames.PlayMaker.ObjectTypeAttribute(typeof(ControllerType))]
        [HutongGames.PlayMaker.UIHintAttribute(HutongGames.PlayMaker.UIHint.Variable)]
        public HutongGames.PlayMaker.FsmEnum storeControllerType;
    
        [HutongGames.PlayMaker.TooltipAttribute("Send event when a controller is assigned to this Player")]
        public HutongGames.PlayMaker.FsmEvent sendEvent;
        
        /// <summary>
        /// Set by the callback and cleared by DoUpdate. Several additions before one DoUpdate
        /// collapse into a single sent event, with the variables holding the last controller.
        /// </summary>
        private bool hasEvent;
    
        public override void Awake() {
            base.Awake();
            // Subscription is skipped when the base provides no Player, in which case this action
            // never fires.
            if ((this.Player != null)) {
                this.Player.controllers.ControllerAddedEvent += this.OnControllerAdded;
            }
        }
    
        public override void Reset() {
            base.Reset();
            this.storeControllerId = ((HutongGames.PlayMaker.FsmInt)(-1));
            this.storeControllerType = null;
            this.hasEvent = false;
        }
    
        protected override void DoUpdate() {
            if (this.hasEvent) {
                if((!HutongGames.PlayMaker.FsmEvent.IsNullOrEmpty(this.sendEvent))) {
                    this.Fsm.Event(this.sendEvent);
                }
                // Cleared even when no event is configured, so a stale flag cannot fire once an
                // event is assigned later.
                this.hasEvent = false;
            }
        }
    
        private void OnControllerAdded(ControllerAssignmentChangedEventArgs args) {
            this.hasEvent = true;
            this.storeControllerId.Value = args.controller.id;
            this.storeControllerType.Value = args.controller.type;
        }
    }
}
namespace Rewired.Integration.PlayMaker {
    using Rewired;
    
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Event triggered when a controller is removed from this Player.")]
    public class RewiredPlayerControllerRemovedEvent : RewiredPlayerFsmStateAction {
    
        [HutongGames.PlayMaker.TooltipAttribute("Store the result in an int variable.")]
        [HutongGames.PlayMaker.UIHintAttribute(HutongGames.PlayMaker.UIHint.Variable)]
        public HutongGames.PlayMaker.FsmInt storeControllerId = -1;
    
        [HutongGames.PlayMaker.UIHintAttribute(HutongGames.PlayMaker.UIHint.Variable)]
        [HutongGames.PlayMaker.TooltipAttribute("Store the result in an enum variable.")]
        [HutongGames.PlayMaker.ObjectTypeAttribute(typeof(ControllerType))]
        public HutongGames.PlayMaker.FsmEnum storeControllerType;
    
        [HutongGames.PlayMaker.TooltipAttribute("Send event when a controller is removed from this Player")]
        public HutongGames.PlayMaker.FsmEvent sendEvent;
        
        private bool hasEvent;
    
        public override void Awake() {
            base.Awake();
            if ((this.Player != null)) {
                this.Player.controllers.ControllerRemovedEvent += this.OnControllerRemoved;
            }
        }
    
        public override void Reset() {
            base.Reset();
            this.storeControllerId = ((HutongGames.PlayMaker.FsmInt)(-1));
            this.storeControllerType = null;
            this.hasEvent = false;
        }
    
        protected override void DoUpdate() {
            if (this.hasEvent) {
                if((!HutongGames.PlayMaker.FsmEvent.IsNullOrEmpty(this.sendEvent))) {
                    this.Fsm.Event(this.sendEvent);
                }
                this.hasEvent = false;
            }
        }
    
        /// <summary>
        /// Mirrors the added handler: the id and type are stored at once, and the event is deferred
        /// to DoUpdate.
        /// </summary>
        private void OnControllerRemoved(ControllerAssignmentChangedEventArgs args) {
            this.hasEvent = true;
            this.storeControllerId.Value = args.controller.id;
            this.storeControllerType.Value = args.controller.type;
        }
    }
}
