// Stand-in for the Rewired–PlayMaker integration's GetIntArrayFsmStateAction (compiled with src: it derives from src's BaseFsmStateAction).
using System.Collections.Generic;
using System.Linq;

namespace Rewired.Integration.PlayMaker
{
    using HutongGames.PlayMaker;

    public abstract class GetIntArrayFsmStateAction : BaseFsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [ArrayEditor(VariableType.Int)]
        [Tooltip("Store the result in an int array.")]
        public FsmArray storeArray;

        /// <summary>Filled by DoUpdate, then copied by UpdateStoreValue.</summary>
        protected readonly List<int> workingList = new List<int>();

        public override void Reset()
        {
            base.Reset();
            storeArray = null;
        }

        protected override bool ValidateVars()
        {
            if (!base.ValidateVars()) return false;
            if (storeArray == null)
            {
                LogError("storeArray is not set.");
                return false;
            }
            return true;
        }

        /// <summary>Copies workingList into storeArray and empties the list for the next update.</summary>
        protected void UpdateStoreValue()
        {
            storeArray.Values = workingList.Cast<object>().ToArray();
            workingList.Clear();
        }
    }
}
