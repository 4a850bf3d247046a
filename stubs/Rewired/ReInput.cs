// Stand-in for Rewired's ReInput (the input manager): the players and the connected controllers, kept in this process.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static ControllerHelper controllers => State.Controllers;
        public static PlayerHelper players => State.Players;

        public sealed class ControllerHelper
        {
            internal readonly Controller Keyboard = new Controller(ControllerType.Keyboard, 0);
            internal readonly ControllerWithAxes Mouse = new ControllerWithAxes(ControllerType.Mouse, 0);
            internal readonly List<Joystick> JoystickList = new List<Joystick>();
            internal readonly List<CustomController> CustomList = new List<CustomController>();
            internal Controller LastActive;
            internal int NextJoystickId;

            internal ControllerHelper() { }

            public IList<Joystick> Joysticks => JoystickList.AsReadOnly();
            public IList<CustomController> CustomControllers => CustomList.AsReadOnly();

            internal IEnumerable<Controller> All =>
                new Controller[] { Keyboard, Mouse }.Concat(JoystickList).Concat(CustomList);

            /// <summary>True on the frame after the host pressed a button of any controller.</summary>
            public bool GetAnyButtonDown() => All.Any(c => c.AnyButtonDown);

            public Controller GetLastActiveController() => LastActive;

            /// <summary>The type of the controller that gave input last; Keyboard before any input.</summary>
            public ControllerType GetLastActiveControllerType() => LastActive?.type ?? ControllerType.Keyboard;

            /// <summary>The connected controller of that type and id; null when there is none.</summary>
            public Controller GetController(ControllerType type, int id) => All.FirstOrDefault(c => c.type == type && c.id == id);
        }

        public sealed class PlayerHelper
        {
            /// <summary>Players 0 to 3, then the System Player.</summary>
            internal readonly List<Player> All = new List<Player>();

            internal PlayerHelper()
            {
                for (int i = 0; i < 4; i++) All.Add(new Player(i));
                All.Add(new Player(Consts.systemPlayerId));
            }

            /// <summary>The player with that id (Consts.systemPlayerId for the System Player); null when none.</summary>
            public Player GetPlayer(int playerId) => All.FirstOrDefault(p => p.id == playerId);

            /// <summary>The players without the System Player.</summary>
            public IList<Player> Players => All.Where(p => p.id != Consts.systemPlayerId).ToList().AsReadOnly();

            public IList<Player> AllPlayers => All.AsReadOnly();
        }

        /// <summary>Rewired's state, made anew when the host quits.</summary>
        internal static class State
        {
            internal static ControllerHelper Controllers = new ControllerHelper();
            internal static PlayerHelper Players = new PlayerHelper();

            static State()
            {
                UnityHost.Loop.Resetting += () =>
                {
                    Controllers = new ControllerHelper();
                    Players = new PlayerHelper();
                };
            }
        }
    }

    internal static class Consts
    {
        internal const int systemPlayerId = 9999999;
    }

    /// <summary>Input frames from the host loop's time: a change the host makes between two frames
    /// (or during one) shows as "this frame" on the next frame only.</summary>
    internal static class InputClock
    {
        internal static float Now => Time.unscaledTime;

        internal static bool IsThisFrame(float stamp) =>
            stamp < Now && stamp >= Now - Time.unscaledDeltaTime * 1.25f;
    }
}

namespace Rewired.UI.ControlMapper
{
    internal static class NamespacePlaceholder { }
}
