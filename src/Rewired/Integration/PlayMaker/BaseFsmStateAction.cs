/*
 * Runs a subclass's DoUpdate either once when the state is entered or on every frame, depending on
 * everyFrame. In one-shot mode OnEnter checks ValidateVars, updates, and then finishes the action.
 * In per-frame mode OnEnter does nothing and OnUpdate checks and updates each frame without ever
 * finishing.
 */
namespace Rewired.Integration.PlayMaker {
    
    using UnityEngine;
    using HutongGames.PlayMaker;

    public abstract class BaseFsmStateAction : FsmStateAction {

        public bool everyFrame;

        protected abstract void DoUpdate();
        
        /// <summary>
        /// Both the constructor and Reset read this property, so a subclass override sets the
        /// starting mode and the mode after a reset.
        /// </summary>
        protected virtual bool defaultValue_everyFrame { get { return true; } }

        public BaseFsmStateAction() {
            this.everyFrame = this.defaultValue_everyFrame;
        }

        public override void Reset() {
            base.Reset();
            this.everyFrame = this.defaultValue_everyFrame;
        }

        public override void OnEnter() {
            if(this.everyFrame) return;
            if(this.ValidateVars()) {
                this.DoUpdate();
            }
            // Finish is called even when validation fails, so a one-shot action never holds the
            // state open.
            base.Finish();
        }

        public override void OnUpdate() {
            if(!this.everyFrame) return;
            if(!this.ValidateVars()) return;
            this.DoUpdate();
        }

        protected virtual bool ValidateVars() {
            return true;
        }

        protected void TrySendEvent(FsmEvent @event) {
            // A null or empty event is skipped, so an unassigned event field is never sent to the
            // FSM.
            if(FsmEvent.IsNullOrEmpty(@event)) return;
            this.Fsm.Event(@event);
        }
    }
}
