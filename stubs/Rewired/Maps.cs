// Stand-in for Rewired's mapping data: InputBehavior, the layout manager and map enabler with their rule sets, ActionElementMap and the enums.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }
    public enum AxisRange { Full, Positive, Negative }
    public enum Pole { Positive, Negative }
    public enum ModifierKey { None, Control, Alt, Shift, Command }

    /// <summary>Rewired's keyboard keys; values are cast from ints where a key is needed.</summary>
    public enum KeyboardKeyCode { None }

    public class InputBehavior
    {
        internal readonly string Name;

        internal InputBehavior(string name) { Name = name; }

        public float buttonDeadZone = 0.5f;
        public float buttonDoublePressSpeed = 0.3f;
        public float buttonShortPressTime = 0.25f;
        public float buttonShortPressExpiresIn;
        public float buttonLongPressTime = 1f;
        public float buttonLongPressExpiresIn;
        public float buttonDownBuffer;
    }

    /// <summary>Rule sets whose enabled state Apply pushes to the player's controller maps.</summary>
    public class ControllerMapLayoutManager
    {
        internal ControllerMapLayoutManager() { }

        public bool loadFromUserDataStore { get; set; }
        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();

        /// <summary>The tags of the rule sets that were enabled at the last Apply; null before any.</summary>
        internal string[] Applied;

        public void Apply() => Applied = ruleSets.Where(r => r.enabled).Select(r => r.tag).ToArray();

        public class RuleSet
        {
            public bool enabled { get; set; } = true;
            public string tag { get; set; }
        }
    }

    /// <summary>Rule sets whose enabled state Apply pushes to the player's controller maps.</summary>
    public class ControllerMapEnabler
    {
        internal ControllerMapEnabler() { }

        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();

        /// <summary>The tags of the rule sets that were enabled at the last Apply; null before any.</summary>
        internal string[] Applied;

        public void Apply() => Applied = ruleSets.Where(r => r.enabled).Select(r => r.tag).ToArray();

        public class RuleSet
        {
            public bool enabled { get; set; } = true;
            public string tag { get; set; }
        }
    }

    /// <summary>One binding of an action to a controller element, as the host gave it to a player.</summary>
    public class ActionElementMap
    {
        internal readonly int Id;
        internal ControllerType ControllerType;
        internal int ActionId;

        internal ActionElementMap(int id) { Id = id; }

        internal ActionElementMap Copy() => (ActionElementMap)MemberwiseClone();

        public int elementIdentifierId { get; set; }
        public string elementIdentifierName { get; set; }
        public Pole axisContribution { get; set; }
        public AxisRange axisRange { get; set; }
        public UnityEngine.KeyCode keyCode { get; set; }
        public KeyboardKeyCode keyboardKeyCode { get; set; }
        public ModifierKey modifierKey1 { get; set; }
        public ModifierKey modifierKey2 { get; set; }
        public ModifierKey modifierKey3 { get; set; }
    }
}
