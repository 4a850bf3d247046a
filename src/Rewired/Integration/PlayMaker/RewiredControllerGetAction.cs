/*
 * Wraps single queries on the inherited Controller as PlayMaker FSM actions, and each action hands
 * its result to the inherited UpdateStoreValue. The base class fixes the store type: bool for
 * button-change and double-press states, float for timings and axis values, int for a button
 * index, and string for device GUIDs. Every action has the same shape: public Fsm fields serve as
 * inputs, Reset calls base.Reset before putting its own fields back to 0 or false, and DoUpdate
 * performs one query. The axis actions also override ValidateVars to turn away controllers that
 * are not ControllerWithAxes, because their DoUpdate casts with as.
 */
using UnityEngine;

namespace Rewired.Integration.PlayMaker {
    /// <summary>
    /// Stores Controller.GetButtonChanged for the configured index. A change covers both
    /// directions, so a press and a release each make the value true for one frame.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Returns true if the button has changed state from the previous frame to the current. This does not take into acount any controller mapping or Actions -- this is the unmapped physical button value only. Use the Player class to get button values mapped to Actions.")]
    public class RewiredControllerGetButtonChanged : RewiredControllerGetBoolFsmStateAction
    {
        /// <summary>
        /// Position of the button in the controller's button list, not an element identifier id. It
        /// is read through .Value on every DoUpdate, so an FSM variable bound here can change
        /// between frames.
        /// </summary>
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Button index.")]
        public HutongGames.PlayMaker.FsmInt buttonIndex;
        /// <summary>
        /// Returns true. The GUID getters and the last-time-any-axis getters further down return
        /// false instead.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return true; } }

        /// <summary>
        /// base.Reset runs first so the inherited state is reset before this class restores its own
        /// input. Assigning 0 goes through FsmInt's implicit conversion from int.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.buttonIndex = 0;
        }

        protected override void DoUpdate()
        {
            UpdateStoreValue(this.Controller.GetButtonChanged(this.buttonIndex.Value));
        }
    }

    /// <summary>
    /// Stores whether the button at the index is in a double-press-and-hold state. The value stays
    /// true on every frame the button is held after the double press, so it suits continuous
    /// behaviour rather than one-shot triggers.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the double press and hold state of the button at the specified index. This will return TRUE after the double press is detected and for as long as the button is held thereafter.")]
    public class RewiredControllerGetButtonDoublePressHold : RewiredControllerGetBoolFsmStateAction {

        /// <summary>
        /// Button position by index. The ById classes below take an element identifier id instead.
        /// </summary>
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Button index.")]
        public HutongGames.PlayMaker.FsmInt buttonIndex;
        /// <summary>
        /// Interval in seconds. DoUpdate forwards only strictly positive values, so 0, negatives
        /// and NaN all fall back to the overload that takes no speed.
        /// </summary>
        [HutongGames.PlayMaker.TooltipAttribute("The speed at which the button must be pressed twice in seconds in order to be considered a double press. If 0 or less, the default speed will be used.")]
        public HutongGames.PlayMaker.FsmFloat speed;
        protected override bool defaultValue_everyFrame { get { return true; } }

        /// <summary>
        /// Restores both inputs to 0. A speed of 0 makes DoUpdate choose the default-speed call.
        /// </summary>
        public override void Reset() {
            base.Reset();
            this.buttonIndex = 0;
            this.speed = 0.0f;
        }

        protected override void DoUpdate() {
            // The sign of speed picks the overload. With speed 0.25 the call passes 0.25 as the
            // window, while 0 or -1 call the one-argument form and leave the window to the
            // controller.
            bool result = (speed.Value > 0f) ?
                this.Controller.GetButtonDoublePressHold(this.buttonIndex.Value, this.speed.Value) :
                this.Controller.GetButtonDoublePressHold(this.buttonIndex.Value);
            // Whichever overload ran, its bool goes to the store unchanged.
            UpdateStoreValue(result);
        }
    }

    /// <summary>
    /// Same overload choice as the hold variant. Here the stored value is true only on the frame
    /// the double press is detected, so repeated polling turns it into a one-shot signal.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the double press down state of the button at the specified index. This will return TRUE only on the first frame the double press is detected.")]
    public class RewiredControllerGetButtonDoublePressDown : RewiredControllerGetBoolFsmStateAction {

        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Button index.")]
        public HutongGames.PlayMaker.FsmInt buttonIndex;
        /// <summary>
        /// Same rule as the other speed fields: only values above zero reach the controller.
        /// </summary>
        [HutongGames.PlayMaker.TooltipAttribute("The speed at which the button must be pressed twice in seconds in order to be considered a double press. If 0 or less, the default speed will be used.")]
        public HutongGames.PlayMaker.FsmFloat speed;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset() {
            base.Reset();
            this.buttonIndex = 0;
            this.speed = 0.0f;
        }

        protected override void DoUpdate() {
            // speed.Value > 0f is false for NaN as well as for 0 and negatives, so any such value
            // uses the default-speed overload.
            bool result = (speed.Value > 0f) ?
                this.Controller.GetButtonDoublePressDown(this.buttonIndex.Value, this.speed.Value) :
                this.Controller.GetButtonDoublePressDown(this.buttonIndex.Value);
            UpdateStoreValue(result);
        }
    }

    /// <summary>
    /// Mirrors RewiredControllerGetButtonDoublePressHold but addresses the button by element
    /// identifier id and calls the ById overloads.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the double press and hold state of the button at the specified element identifier id. This will return TRUE after the double press is detected and for as long as the button is held thereafter.")]
    public class RewiredControllerGetButtonDoublePressHoldById : RewiredControllerGetBoolFsmStateAction {

        /// <summary>
        /// Element identifier id, a different key from the button index.
        /// RewiredControllerGetButtonIndexById, further down, converts one into the other.
        /// </summary>
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Element identifier id.")]
        public HutongGames.PlayMaker.FsmInt elementIdentifierId;
        [HutongGames.PlayMaker.TooltipAttribute("The speed at which the button must be pressed twice in seconds in order to be considered a double press. If 0 or less, the default speed will be used.")]
        public HutongGames.PlayMaker.FsmFloat speed;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset() {
            base.Reset();
            this.elementIdentifierId = 0;
            this.speed = 0.0f;
        }

        protected override void DoUpdate() {
            // With speed 0.4 and id 3 this calls the two-argument ById overload. With speed 0 it
            // calls the one-argument overload with id 3.
            bool result = (speed.Value > 0f) ?
                this.Controller.GetButtonDoublePressHoldById(this.elementIdentifierId.Value, this.speed.Value) :
                this.Controller.GetButtonDoublePressHoldById(this.elementIdentifierId.Value);
            UpdateStoreValue(result);
        }
    }

    /// <summary>
    /// ById counterpart of the double-press-down action. It is true only on the detection frame and
    /// uses the same positive-speed test.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the double press down state of the button at the specified element identifier id. This will return TRUE only on the first frame the double press is detected. ")]
    public class RewiredControllerGetButtonDoublePressDownById : RewiredControllerGetBoolFsmStateAction {

        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Element identifier id.")]
        public HutongGames.PlayMaker.FsmInt elementIdentifierId;
        [HutongGames.PlayMaker.TooltipAttribute("The speed at which the button must be pressed twice in seconds in order to be considered a double press. If 0 or less, the default speed will be used.")]
        public HutongGames.PlayMaker.FsmFloat speed;
        protected override bool defaultValue_everyFrame { get { return true; } }

        /// <summary>
        /// Both inputs go back to 0, which means id 0 and the default double-press speed.
        /// </summary>
        public override void Reset() {
            base.Reset();
            this.elementIdentifierId = 0;
            this.speed = 0.0f;
        }

        protected override void DoUpdate() {
            // Non-positive speeds again fall through to the overload that takes no speed.
            bool result = (speed.Value > 0f) ?
                this.Controller.GetButtonDoublePressDownById(this.elementIdentifierId.Value, this.speed.Value) :
                this.Controller.GetButtonDoublePressDownById(this.elementIdentifierId.Value);
            UpdateStoreValue(result);
        }
    }

    /// <summary>
    /// Stores how long the button at the index has been active, converted to float for the float
    /// store.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the length of time the button at index has been active.")]
    public class RewiredControllerGetButtonTimePressed : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Button index.")]
        public HutongGames.PlayMaker.FsmInt buttonIndex;
        /// <summary>
        /// True by default, so the duration can be refreshed while the button is held.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.buttonIndex = 0;
        }

        protected override void DoUpdate()
        {
            // The explicit cast narrows whatever numeric type the controller returns to the float
            // that UpdateStoreValue accepts here.
            UpdateStoreValue((float)this.Controller.GetButtonTimePressed(this.buttonIndex.Value));
        }
    }

    /// <summary>
    /// Stores how long the button at the index has been inactive. It has the same shape as the
    /// pressed-duration action above.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the length of time the button at index has been inactive.")]
    public class RewiredControllerGetButtonTimeUnpressed : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Button index.")]
        public HutongGames.PlayMaker.FsmInt buttonIndex;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.buttonIndex = 0;
        }

        protected override void DoUpdate()
        {
            // Same float narrowing as the pressed-duration action.
            UpdateStoreValue((float)this.Controller.GetButtonTimeUnpressed(this.buttonIndex.Value));
        }
    }

    /// <summary>
    /// Stores a timestamp, not a duration: the time at which the button at the index was last
    /// active.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the last timestamp the button at index was active.")]
    public class RewiredControllerGetButtonLastTimePressed : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Button index.")]
        public HutongGames.PlayMaker.FsmInt buttonIndex;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.buttonIndex = 0;
        }

        protected override void DoUpdate()
        {
            // Cast to float before storing, like the other timing getters.
            UpdateStoreValue((float)this.Controller.GetButtonLastTimePressed(this.buttonIndex.Value));
        }
    }

    /// <summary>
    /// Stores the timestamp at which the button at the index was last inactive.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the last timestamp the button at index was inactive.")]
    public class RewiredControllerGetButtonLastTimeUnpressed : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Button index.")]
        public HutongGames.PlayMaker.FsmInt buttonIndex;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.buttonIndex = 0;
        }

        protected override void DoUpdate()
        {
            // Cast to float so the value fits the float store.
            UpdateStoreValue((float)this.Controller.GetButtonLastTimeUnpressed(this.buttonIndex.Value));
        }
    }

    /// <summary>
    /// ById form of the pressed-duration action. It takes an element identifier id and calls
    /// GetButtonTimePressedById.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the length of time the button with the element identifier id has been active.")]
    public class RewiredControllerGetButtonTimePressedById : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Element identifier id.")]
        public HutongGames.PlayMaker.FsmInt elementIdentifierId;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.elementIdentifierId = 0;
        }

        protected override void DoUpdate()
        {
            // The id is read fresh on each call and the result is narrowed to float.
            UpdateStoreValue((float)this.Controller.GetButtonTimePressedById(this.elementIdentifierId.Value));
        }
    }

    /// <summary>
    /// ById form of the unpressed-duration action.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the length of time the button with the element identifier id has been inactive.")]
    public class RewiredControllerGetButtonTimeUnpressedById : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Element identifier id.")]
        public HutongGames.PlayMaker.FsmInt elementIdentifierId;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.elementIdentifierId = 0;
        }

        protected override void DoUpdate()
        {
            // Same float conversion as the other ById timing getters.
            UpdateStoreValue((float)this.Controller.GetButtonTimeUnpressedById(this.elementIdentifierId.Value));
        }
    }

    /// <summary>
    /// ById form of the last-pressed timestamp action.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the last timestamp the button with the element identifier id was active.")]
    public class RewiredControllerGetButtonLastTimePressedById : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Element identifier id.")]
        public HutongGames.PlayMaker.FsmInt elementIdentifierId;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.elementIdentifierId = 0;
        }

        protected override void DoUpdate()
        {
            // Narrowed to float before it reaches the store.
            UpdateStoreValue((float)this.Controller.GetButtonLastTimePressedById(this.elementIdentifierId.Value));
        }
    }

    /// <summary>
    /// ById form of the last-unpressed timestamp action.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the last timestamp the button with the element identifier id was inactive.")]
    public class RewiredControllerGetButtonLastTimeUnpressedById : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Element identifier id.")]
        public HutongGames.PlayMaker.FsmInt elementIdentifierId;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.elementIdentifierId = 0;
        }

        protected override void DoUpdate()
        {
            // Same pattern: the id comes in, a float timestamp goes out to the store.
            UpdateStoreValue((float)this.Controller.GetButtonLastTimeUnpressedById(this.elementIdentifierId.Value));
        }
    }

    /// <summary>
    /// Translates an element identifier id into the button index that the index-based actions above
    /// take. The int result goes to the int store without conversion.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the index of the Button with the specified element idenfitier id.")]
    public class RewiredControllerGetButtonIndexById : RewiredControllerGetIntFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Element identifier id.")]
        public HutongGames.PlayMaker.FsmInt elementIdentifierId;
        /// <summary>
        /// True by default, so the mapping is looked up again on each update the base runs.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.elementIdentifierId = 0;
        }

        protected override void DoUpdate()
        {
            // The returned index can be fed into buttonIndex on the index-based actions.
            UpdateStoreValue(this.Controller.GetButtonIndexById(this.elementIdentifierId.Value));
        }
    }

    /// <summary>
    /// Stores the controller's hardwareTypeGuid as text using Guid.ToString. Its default format
    /// gives 32 hex digits in five hyphen-separated groups.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the Rewired GUID associated with this device.")]
    public class RewiredControllerGetHardwareTypeGuidString : RewiredControllerGetStringFsmStateAction
    {
        /// <summary>
        /// Returns false, unlike the per-button getters. The value describes the device rather than
        /// a changing input.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return false; } }

        protected override void DoUpdate()
        {
            // The ToString call turns the Guid into the string that the string store expects.
            UpdateStoreValue(this.Controller.hardwareTypeGuid.ToString());
        }
    }

    /// <summary>
    /// Stores the controller's deviceInstanceGuid as text in the same default Guid format as the
    /// hardware-type action.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("The unique persistent instance GUID of this device. This is an id generated for the device that may stay constant between application sessions and system restarts. This can be used for device assignment persistence between runs. The specific platform and input sources in use affects the reliability of this value for device assignment persistence. A value of Guid.Empty means the device or input source has no reliable unique identifier so persistant assignment isn't possible using this value. Even if a Guid is provided, reliability when multiple identical controllers are attached depends greatly on the platform and input source(s) currently in use.")]
    public class RewiredControllerGetDeviceInstanceGuidString : RewiredControllerGetStringFsmStateAction
    {
        /// <summary>
        /// False by default, matching the hardware-type GUID getter.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return false; } }

        protected override void DoUpdate()
        {
            // Only the string form is stored, so comparisons in the FSM are done on text.
            UpdateStoreValue(this.Controller.deviceInstanceGuid.ToString());
        }
    }

    /// <summary>
    /// Stores the last time any axis on the controller was active. It works only for controllers
    /// with axes, which ValidateVars enforces.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the last timestamp any axis was active. NOTE: If comparing time against current time, always compare to ReInput.time.unscaledTime.")]
    public class RewiredControllerGetLastTimeAnyAxisActive : RewiredControllerGetFloatFsmStateAction
    {
        /// <summary>
        /// Passed straight through to the controller. The Reset value, false, selects the non-raw
        /// values.
        /// </summary>
        [HutongGames.PlayMaker.TooltipAttribute("Use raw axis values.")]
        public HutongGames.PlayMaker.FsmBool useRawValues;
        /// <summary>
        /// False by default, unlike the per-axis getters below.
        /// </summary>
        protected override bool defaultValue_everyFrame { get { return false; } }

        public override void Reset()
        {
            base.Reset();
            this.useRawValues = false;
        }

        protected override void DoUpdate()
        {
            // The as cast gives null for a controller without axes, so this call would throw.
            // ValidateVars below rejects that case.
            UpdateStoreValue((float)(this.Controller as ControllerWithAxes).GetLastTimeAnyAxisActive(this.useRawValues.Value));
        }

        /// <summary>
        /// Base checks run first and return false at once if they fail, so the axis-type test runs
        /// only after they pass. A controller without axes is reported through LogError and the
        /// method returns false.
        /// </summary>
        protected override bool ValidateVars() {
            if(!base.ValidateVars()) return false;
            if (!(this.Controller is ControllerWithAxes)) {
                base.LogError("Controller is an incompatible type.");
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Stores the last time any axis changed state. Otherwise it matches the any-axis-active
    /// action, including the ControllerWithAxes check.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the last timestamp any axis changed state. NOTE: If comparing time against current time, always compare to ReInput.time.unscaledTime.")]
    public class RewiredControllerGetLastTimeAnyAxisChanged : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.TooltipAttribute("Use raw axis values.")]
        public HutongGames.PlayMaker.FsmBool useRawValues;
        protected override bool defaultValue_everyFrame { get { return false; } }

        public override void Reset()
        {
            base.Reset();
            this.useRawValues = false;
        }

        protected override void DoUpdate()
        {
            // Depends on the same as cast as the active-time action, so the type check in
            // ValidateVars guards it.
            UpdateStoreValue((float)(this.Controller as ControllerWithAxes).GetLastTimeAnyAxisChanged(this.useRawValues.Value));
        }

        /// <summary>
        /// Same two-stage validation: base rules first, then the ControllerWithAxes requirement.
        /// </summary>
        protected override bool ValidateVars() {
            if(!base.ValidateVars()) return false;
            if (!(this.Controller is ControllerWithAxes)) {
                base.LogError("Controller is an incompatible type.");
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Stores the current value of the axis at axisIndex. The controller is cast to
    /// ControllerWithAxes because plain controllers have no axes.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the current axis value.")]
    public class RewiredControllerGetAxis : RewiredControllerGetFloatFsmStateAction
    {
        /// <summary>
        /// Position in the controller's axis list, reset to 0.
        /// </summary>
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Axis index.")]
        public HutongGames.PlayMaker.FsmInt axisIndex;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.axisIndex = 0;
        }

        protected override void DoUpdate()
        {
            // GetAxis already returns a value the float store accepts, so no cast is applied.
            UpdateStoreValue((this.Controller as ControllerWithAxes).GetAxis(this.axisIndex.Value));
        }

        /// <summary>
        /// Rejects controllers without axes so that the as cast in DoUpdate never yields null once
        /// validation has passed.
        /// </summary>
        protected override bool ValidateVars() {
            if(!base.ValidateVars()) return false;
            if (!(this.Controller is ControllerWithAxes)) {
                base.LogError("Controller is an incompatible type.");
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Stores the axis value from the previous frame. Reading it next to RewiredControllerGetAxis
    /// in the same frame gives both sides of a per-frame change.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the axis value from the previous frame.")]
    public class RewiredControllerGetAxisPrev : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Axis index.")]
        public HutongGames.PlayMaker.FsmInt axisIndex;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.axisIndex = 0;
        }

        protected override void DoUpdate()
        {
            // Same as cast and index handling as the current-value getter.
            UpdateStoreValue((this.Controller as ControllerWithAxes).GetAxisPrev(this.axisIndex.Value));
        }

        /// <summary>
        /// Same axis-type guard as the other axis actions.
        /// </summary>
        protected override bool ValidateVars() {
            if(!base.ValidateVars()) return false;
            if (!(this.Controller is ControllerWithAxes)) {
                base.LogError("Controller is an incompatible type.");
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Stores the raw value of the axis at axisIndex, which per its tooltip excludes calibration.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the current raw axis value. Excludes calibration.")]
    public class RewiredControllerGetAxisRaw : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Axis index.")]
        public HutongGames.PlayMaker.FsmInt axisIndex;
        protected override bool defaultValue_everyFrame { get { return true; } }
        
        public override void Reset()
        {
            base.Reset();
            this.axisIndex = 0;
        }

        protected override void DoUpdate()
        {
            // Uses GetAxisRaw on the ControllerWithAxes cast and passes its result straight on.
            UpdateStoreValue((this.Controller as ControllerWithAxes).GetAxisRaw(this.axisIndex.Value));
        }

        /// <summary>
        /// Base validation first, then the check that the controller has axes.
        /// </summary>
        protected override bool ValidateVars() {
            if(!base.ValidateVars()) return false;
            if (!(this.Controller is ControllerWithAxes)) {
                base.LogError("Controller is an incompatible type.");
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Stores the raw value of the axis from the previous frame. It pairs with
    /// RewiredControllerGetAxisRaw in the same way the non-raw previous-frame getter pairs with
    /// GetAxis.
    /// </summary>
    [HutongGames.PlayMaker.ActionCategoryAttribute("Rewired")]
    [HutongGames.PlayMaker.TooltipAttribute("Gets the raw axis value from the previous frame. Excludes calibration.")]
    public class RewiredControllerGetAxisRawPrev : RewiredControllerGetFloatFsmStateAction
    {
        [HutongGames.PlayMaker.RequiredFieldAttribute]
        [HutongGames.PlayMaker.TooltipAttribute("Axis index.")]
        public HutongGames.PlayMaker.FsmInt axisIndex;
        protected override bool defaultValue_everyFrame { get { return true; } }

        public override void Reset()
        {
            base.Reset();
            this.axisIndex = 0;
        }

        protected override void DoUpdate()
        {
            // Relies on the same non-null cast that ValidateVars protects.
            UpdateStoreValue((this.Controller as ControllerWithAxes).GetAxisRawPrev(this.axisIndex.Value));
        }

        /// <summary>
        /// Last of the axis guards: it has the same order and the same error message as the others.
        /// </summary>
        protected override bool ValidateVars() {
            if(!base.ValidateVars()) return false;
            if (!(this.Controller is ControllerWithAxes)) {
                base.LogError("Controller is an incompatible type.");
                return false;
            }
            return true;
        }
    }
}
