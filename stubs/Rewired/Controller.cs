// Stand-in for Rewired's controllers (Controller, ControllerWithAxes, Joystick, CustomController): buttons and axes the host sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public interface IControllerTemplate { }

    /// <summary>Buttons by index; an element identifier id is the button's index here.</summary>
    public class Controller
    {
        internal const float DefaultDoublePressSpeed = 0.3f;
        readonly Dictionary<int, ButtonState> _buttons = new Dictionary<int, ButtonState>();

        internal Controller(ControllerType type, int id)
        {
            this.type = type;
            this.id = id;
        }

        public int id { get; }
        public ControllerType type { get; }
        public Guid hardwareTypeGuid { get; internal set; }
        public Guid deviceInstanceGuid { get; internal set; }

        /// <summary>No hardware definitions here, so no controller has a template.</summary>
        public IList<IControllerTemplate> Templates { get; } = new List<IControllerTemplate>().AsReadOnly();
        public int templateCount => Templates.Count;

        internal bool AnyButtonDown => _buttons.Values.Any(b => b.Down);

        internal ButtonState Button(int index)
        {
            if (!_buttons.TryGetValue(index, out ButtonState state)) _buttons[index] = state = new ButtonState();
            return state;
        }

        internal void SetButton(int index, bool pressed)
        {
            Button(index).Set(pressed);
            if (pressed) MarkActive();
        }

        internal void MarkActive()
        {
            ReInput.State.Controllers.LastActive = this;
            foreach (Player p in ReInput.State.Players.All)
                if (p.controllers.JoystickList.Contains(this as Joystick)) p.controllers.LastActive = this;
        }

        public bool GetButtonChanged(int index) => Button(index).Down || Button(index).Up;

        public bool GetButtonDoublePressHold(int index) => GetButtonDoublePressHold(index, DefaultDoublePressSpeed);
        public bool GetButtonDoublePressHold(int index, float speed) => Button(index).DoublePressed(speed);
        public bool GetButtonDoublePressDown(int index) => GetButtonDoublePressDown(index, DefaultDoublePressSpeed);
        public bool GetButtonDoublePressDown(int index, float speed) => Button(index).Down && Button(index).DoublePressed(speed);

        public double GetButtonTimePressed(int index) => Button(index).TimePressed;
        public double GetButtonTimeUnpressed(int index) => Button(index).TimeUnpressed;
        public double GetButtonLastTimePressed(int index) => Button(index).LastTimePressed;
        public double GetButtonLastTimeUnpressed(int index) => Button(index).LastTimeUnpressed;

        /// <summary>
        /// Any non-negative id is taken as its own index, even one that names no button on the
        /// device; Rewired maps ids through the controller's hardware definition and gives -1 when
        /// none matches.
        /// </summary>
        public int GetButtonIndexById(int elementIdentifierId) => elementIdentifierId >= 0 ? elementIdentifierId : -1;

        public bool GetButtonDoublePressHoldById(int elementIdentifierId) => GetButtonDoublePressHold(GetButtonIndexById(elementIdentifierId));
        public bool GetButtonDoublePressHoldById(int elementIdentifierId, float speed) => GetButtonDoublePressHold(GetButtonIndexById(elementIdentifierId), speed);
        public bool GetButtonDoublePressDownById(int elementIdentifierId) => GetButtonDoublePressDown(GetButtonIndexById(elementIdentifierId));
        public bool GetButtonDoublePressDownById(int elementIdentifierId, float speed) => GetButtonDoublePressDown(GetButtonIndexById(elementIdentifierId), speed);
        public double GetButtonTimePressedById(int elementIdentifierId) => GetButtonTimePressed(GetButtonIndexById(elementIdentifierId));
        public double GetButtonTimeUnpressedById(int elementIdentifierId) => GetButtonTimeUnpressed(GetButtonIndexById(elementIdentifierId));
        public double GetButtonLastTimePressedById(int elementIdentifierId) => GetButtonLastTimePressed(GetButtonIndexById(elementIdentifierId));
        public double GetButtonLastTimeUnpressedById(int elementIdentifierId) => GetButtonLastTimeUnpressed(GetButtonIndexById(elementIdentifierId));
    }

    /// <summary>Axes by index. No calibration here: raw values equal calibrated ones.</summary>
    public class ControllerWithAxes : Controller
    {
        readonly Dictionary<int, AxisState> _axes = new Dictionary<int, AxisState>();
        float _lastActiveTime;

        internal ControllerWithAxes(ControllerType type, int id) : base(type, id) { }

        internal void SetAxis(int index, float value)
        {
            if (!_axes.TryGetValue(index, out AxisState axis)) _axes[index] = axis = new AxisState();
            if (axis.Value != 0f && value == 0f) _lastActiveTime = InputClock.Now;
            axis.Set(value);
            if (value != 0f) MarkActive();
        }

        public float GetAxis(int index) => _axes.TryGetValue(index, out AxisState a) ? a.Value : 0f;
        public float GetAxisPrev(int index) => _axes.TryGetValue(index, out AxisState a) ? a.Prev : 0f;
        /// <summary>
        /// With no calibration, the raw flag of the two GetLastTimeAnyAxis methods below is ignored
        /// as well; in Rewired it selects raw or calibrated values.
        /// </summary>
        public float GetAxisRaw(int index) => GetAxis(index);
        public float GetAxisRawPrev(int index) => GetAxisPrev(index);

        /// <summary>Now while an axis is off zero, else when the last one went back to zero (0: never).</summary>
        public double GetLastTimeAnyAxisActive(bool raw) =>
            _axes.Values.Any(a => a.Value != 0f) ? InputClock.Now : _lastActiveTime;

        /// <summary>When an axis value last changed (0: never).</summary>
        public double GetLastTimeAnyAxisChanged(bool raw) =>
            _axes.Count == 0 ? 0d : _axes.Values.Max(a => a.ChangedAt);
    }

    public sealed class Joystick : ControllerWithAxes
    {
        internal Joystick(int id) : base(ControllerType.Joystick, id) { deviceInstanceGuid = Guid.NewGuid(); }
    }

    public sealed class CustomController : ControllerWithAxes
    {
        internal CustomController(int id) : base(ControllerType.Custom, id) { }
    }

    /// <summary>A button's state: pressed now, and when it was last pressed and released (unscaled time).</summary>
    internal sealed class ButtonState
    {
        bool _pressed;
        float _pressedAt = float.NegativeInfinity;
        float _releasedAt = float.NegativeInfinity;
        float _previousPressAt = float.NegativeInfinity;

        internal bool Pressed => _pressed;
        internal bool Down => _pressed && InputClock.IsThisFrame(_pressedAt);
        internal bool Up => !_pressed && InputClock.IsThisFrame(_releasedAt);

        internal void Set(bool pressed)
        {
            if (pressed == _pressed) return;
            _pressed = pressed;
            if (pressed)
            {
                _previousPressAt = _pressedAt;
                _pressedAt = InputClock.Now;
            }
            else _releasedAt = InputClock.Now;
        }

        /// <summary>Held after two presses at most speed seconds apart.</summary>
        internal bool DoublePressed(float speed) => _pressed && _pressedAt - _previousPressAt <= speed;

        static float Stamp(float t) => float.IsNegativeInfinity(t) ? 0f : t;

        internal double TimePressed => _pressed ? InputClock.Now - _pressedAt : 0d;
        internal double TimeUnpressed => _pressed ? 0d : InputClock.Now - Stamp(_releasedAt);
        internal double LastTimePressed => _pressed ? InputClock.Now : Stamp(_releasedAt);
        internal double LastTimeUnpressed => _pressed ? Stamp(_pressedAt) : InputClock.Now;
    }

    /// <summary>An axis value, and the value it had on the previous frame.</summary>
    internal sealed class AxisState
    {
        float _old;
        internal float Value;
        internal float ChangedAt;

        internal void Set(float value)
        {
            if (value == Value) return;
            if (ChangedAt != InputClock.Now) _old = Value;
            Value = value;
            ChangedAt = InputClock.Now;
        }

        internal float Prev => ChangedAt == InputClock.Now || InputClock.IsThisFrame(ChangedAt) ? _old : Value;
    }
}
