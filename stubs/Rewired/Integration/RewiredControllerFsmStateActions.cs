// Stand-in for the Rewired–PlayMaker integration's Controller base actions (compiled with src: they derive from src's BaseFsmStateAction).
namespace Rewired.Integration.PlayMaker
{
    using HutongGames.PlayMaker;
    using Rewired;

    /// <summary>Acts on the connected controller of type controllerType and id controllerId.</summary>
    public abstract class RewiredControllerFsmStateAction : BaseFsmStateAction
    {
        [RequiredField]
        [ObjectType(typeof(ControllerType))]
        [Tooltip("The type of the controller.")]
        public FsmEnum controllerType = new FsmEnum { Value = ControllerType.Joystick };

        [RequiredField]
        [Tooltip("The id of the controller.")]
        public FsmInt controllerId = 0;

        protected Controller Controller =>
            controllerType?.Value is ControllerType type && controllerId != null
                ? ReInput.controllers.GetController(type, controllerId.Value)
                : null;

        public override void Reset()
        {
            base.Reset();
            controllerType = new FsmEnum { Value = ControllerType.Joystick };
            controllerId = 0;
        }

        protected override bool ValidateVars()
        {
            if (!base.ValidateVars()) return false;
            if (Controller == null)
            {
                LogError($"No {controllerType?.Value} controller with id {controllerId?.Value} is connected.");
                return false;
            }
            return true;
        }
    }

    public abstract class RewiredControllerGetBoolFsmStateAction : RewiredControllerFsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the result in a bool variable.")]
        public FsmBool storeValue = false;

        public override void Reset()
        {
            base.Reset();
            storeValue = false;
        }

        protected void UpdateStoreValue(bool newValue) => storeValue.Value = newValue;
    }

    public abstract class RewiredControllerGetFloatFsmStateAction : RewiredControllerFsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the result in a float variable.")]
        public FsmFloat storeValue = 0f;

        public override void Reset()
        {
            base.Reset();
            storeValue = 0f;
        }

        protected void UpdateStoreValue(float newValue) => storeValue.Value = newValue;
    }

    public abstract class RewiredControllerGetIntFsmStateAction : RewiredControllerFsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the result in an int variable.")]
        public FsmInt storeValue = 0;

        public override void Reset()
        {
            base.Reset();
            storeValue = 0;
        }

        protected void UpdateStoreValue(int newValue) => storeValue.Value = newValue;
    }

    public abstract class RewiredControllerGetStringFsmStateAction : RewiredControllerFsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the result in a string variable.")]
        public FsmString storeValue = "";

        public override void Reset()
        {
            base.Reset();
            storeValue = "";
        }

        protected void UpdateStoreValue(string newValue) => storeValue.Value = newValue;
    }
}
