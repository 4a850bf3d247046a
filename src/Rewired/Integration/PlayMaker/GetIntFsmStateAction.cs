/*
 * Base for actions that produce an int. Subclasses pass each computed value to UpdateStoreValue,
 * which writes it to storeValue and raises valueChangedEvent only when the value differs.
 */
namespace Rewired.Integration.PlayMaker {
    
    using HutongGames.PlayMaker;

    public abstract class GetIntFsmStateAction : BaseFsmStateAction {
        
        [Tooltip("Store the result in an int variable.")]	
        [UIHint(UIHint.Variable)]
        public FsmInt storeValue;

        [Tooltip("Event to send when the value changes.")]
        public FsmEvent valueChangedEvent;

        public override void Reset() {
            base.Reset();
            this.storeValue = 0;
            this.valueChangedEvent = null;
        }

        protected void UpdateStoreValue(int newValue) {
            // Equal values are skipped: with 3 stored, passing 3 neither writes nor sends, while
            // passing 5 stores 5 and sends the event once.
            if(newValue != this.storeValue.Value) {
                this.storeValue.Value = newValue;
                this.TrySendEvent(this.valueChangedEvent);
            }
        }
    }
}
