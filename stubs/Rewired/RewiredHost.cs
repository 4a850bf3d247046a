// The host's side of the Rewired stand-in (not a Rewired API): the device input and data that tests and the start give Rewired.
using Rewired;

namespace UnityHost
{
    public static class RewiredHost
    {
        /// <summary>Presses (or releases) a controller's button: held at once, "down" (or "up") on the next frame.
        /// The keyboard is ReInput.controllers.GetController(ControllerType.Keyboard, 0).</summary>
        public static void SetButton(Controller controller, int index, bool pressed) => controller.SetButton(index, pressed);

        /// <summary>Presses or releases a key of the keyboard: the "press any button" of title screens.</summary>
        public static void SetAnyButton(bool pressed) => SetButton(ReInput.controllers.GetController(ControllerType.Keyboard, 0), 0, pressed);

        public static void SetAxis(ControllerWithAxes controller, int index, float value) => controller.SetAxis(index, value);

        /// <summary>Sets a player's action by name: a button action is pressed while its value is not 0.</summary>
        public static void SetAction(int playerId, string action, float value)
        {
            Player.ActionState state = ReInput.players.GetPlayer(playerId).Action(action);
            state.Value = value;
            state.Button.Set(value != 0f);
        }

        /// <summary>Connects a new joystick and assigns it to the player (none when the id is not a player's),
        /// raising the player's ControllerAddedEvent.</summary>
        public static Joystick ConnectJoystick(int playerId)
        {
            var joystick = new Joystick(ReInput.State.Controllers.NextJoystickId++);
            ReInput.State.Controllers.JoystickList.Add(joystick);
            ReInput.players.GetPlayer(playerId)?.controllers.Add(joystick);
            return joystick;
        }

        /// <summary>Disconnects the joystick, raising ControllerRemovedEvent on the player it was assigned to.</summary>
        public static void DisconnectJoystick(Joystick joystick)
        {
            ReInput.State.Controllers.JoystickList.Remove(joystick);
            if (ReInput.State.Controllers.LastActive == joystick) ReInput.State.Controllers.LastActive = null;
            foreach (Player p in ReInput.State.Players.All) p.controllers.Remove(joystick);
        }

        /// <summary>Gives the player an action element map with that id (the id the FSM actions name), binding
        /// the action on that controller type to the element that setup gives it; as first given, it is also the player's default.</summary>
        public static ActionElementMap AddElementMap(int playerId, int id, ControllerType type = ControllerType.Keyboard, int actionId = 0,
            System.Action<ActionElementMap> setup = null)
        {
            var map = new ActionElementMap(id) { ControllerType = type, ActionId = actionId };
            setup?.Invoke(map);
            Player.MapHelper maps = ReInput.players.GetPlayer(playerId).controllers.maps;
            maps.ElementMaps.Add(map);
            maps.Defaults.Add(map.Copy());
            return map;
        }

        /// <summary>The tags of the rule sets that were enabled when Apply was last called; null if never.</summary>
        public static string[] Applied(ControllerMapEnabler enabler) => enabler.Applied;
        public static string[] Applied(ControllerMapLayoutManager manager) => manager.Applied;
    }
}
