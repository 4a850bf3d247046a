// Stand-in for Rewired.Player: a player's action input (set by the host), its assigned joysticks and its controller maps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public class Player
    {
        internal readonly Dictionary<string, ActionState> Actions = new Dictionary<string, ActionState>();

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper();
        }

        public int id { get; }
        public ControllerHelper controllers { get; }

        /// <summary>The action's value as the host set it (UnityHost.RewiredHost.SetAction); 0 when never set.</summary>
        public float GetAxis(string actionName) => Action(actionName).Value;

        /// <summary>True on the frame after the action's value left 0.</summary>
        public bool GetButtonDown(string actionName) => Action(actionName).Button.Down;

        /// <summary>True on the frame after the action's value went back to 0.</summary>
        public bool GetButtonUp(string actionName) => Action(actionName).Button.Up;

        internal ActionState Action(string name)
        {
            if (!Actions.TryGetValue(name, out ActionState state)) Actions[name] = state = new ActionState();
            return state;
        }

        internal sealed class ActionState
        {
            internal float Value;
            internal readonly ButtonState Button = new ButtonState();
        }

        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> JoystickList = new List<Joystick>();
            internal Controller LastActive;

            internal ControllerHelper() { }

            public MapHelper maps { get; } = new MapHelper();

            public bool hasKeyboard { get; set; }
            public bool hasMouse { get; set; }

            public int joystickCount => JoystickList.Count;
            public IList<Joystick> Joysticks => JoystickList.AsReadOnly();

            /// <summary>The player's controller that gave input last; null before any.</summary>
            public Controller GetLastActiveController() => LastActive;

            public event Action<ControllerAssignmentChangedEventArgs> ControllerAddedEvent;
            public event Action<ControllerAssignmentChangedEventArgs> ControllerRemovedEvent;

            /// <summary>A joystick joins the player's list; the keyboard or mouse sets hasKeyboard or hasMouse.</summary>
            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller.type == ControllerType.Keyboard) hasKeyboard = true;
                else if (controller.type == ControllerType.Mouse) hasMouse = true;
                else if (controller is Joystick joystick && !JoystickList.Contains(joystick))
                {
                    if (removeFromOtherPlayers)
                        foreach (Player other in ReInput.State.Players.All) other.controllers.Remove(joystick);
                    Add(joystick);
                }
            }

            public void ClearAllControllers()
            {
                hasKeyboard = hasMouse = false;
                foreach (Joystick joystick in JoystickList.ToList()) Remove(joystick);
            }

            internal void Add(Joystick joystick)
            {
                JoystickList.Add(joystick);
                ControllerAddedEvent?.Invoke(new ControllerAssignmentChangedEventArgs(joystick));
            }

            internal void Remove(Joystick joystick)
            {
                if (!JoystickList.Remove(joystick)) return;
                if (LastActive == joystick) LastActive = null;
                ControllerRemovedEvent?.Invoke(new ControllerAssignmentChangedEventArgs(joystick));
            }
        }

        /// <summary>The player's controller map settings: Input Behaviors, layout manager, map enabler
        /// and the action element maps the host gave it.</summary>
        public sealed class MapHelper
        {
            internal readonly List<InputBehavior> Behaviors = new List<InputBehavior> { new InputBehavior("Default") };
            internal readonly List<ActionElementMap> ElementMaps = new List<ActionElementMap>();
            internal readonly List<ActionElementMap> Defaults = new List<ActionElementMap>();

            internal MapHelper() { }

            public ControllerMapLayoutManager layoutManager { get; } = new ControllerMapLayoutManager();
            public ControllerMapEnabler mapEnabler { get; } = new ControllerMapEnabler();

            /// <summary>The Input Behavior of that name; null when there is none. Each player has "Default".</summary>
            public InputBehavior GetInputBehavior(string name) => Behaviors.FirstOrDefault(b => b.Name == name);

            /// <summary>The action element map with that id (given by UnityHost.RewiredHost.AddElementMap); null when none.</summary>
            public ActionElementMap GetElementMap(int actionElementMapId) => ElementMaps.FirstOrDefault(m => m.Id == actionElementMapId);

            /// <summary>The player's bindings of the action on that controller type (every map is enabled here).</summary>
            public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps) =>
                ElementMaps.Where(m => m.ControllerType == controllerType && m.ActionId == actionId).ToList();

            /// <summary>The bindings of that controller type go back to those the host first gave.</summary>
            public void LoadDefaultMaps(ControllerType controllerType)
            {
                ElementMaps.RemoveAll(m => m.ControllerType == controllerType);
                ElementMaps.AddRange(Defaults.Where(m => m.ControllerType == controllerType).Select(m => m.Copy()));
            }
        }
    }

    public class ControllerAssignmentChangedEventArgs : EventArgs
    {
        internal ControllerAssignmentChangedEventArgs(Controller controller) { this.controller = controller; }

        public Controller controller { get; }
    }
}
