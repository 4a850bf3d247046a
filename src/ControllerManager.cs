using Rewired;

/// <summary>
/// Gives Rewired controllers to players: 0 and 1 are the co-op penguins (Bread and Fred), 2 is the
/// single player and 3 the menus. Assigning keeps a joystick with the players that already have it,
/// so the menu player still reads the controllers in game.
/// </summary>
public class ControllerManager : StaticInstance<ControllerManager>
{
    public void ClearAllControllers()
    {
        foreach (Player player in ReInput.players.Players)
        {
            player.controllers.ClearAllControllers();
        }
    }

    public void AssignAllControllersToPlayer(int playerId)
    {
        Player player = ReInput.players.GetPlayer(playerId);
        player.controllers.hasKeyboard = true;
        player.controllers.hasMouse = true;
        foreach (Joystick joystick in ReInput.controllers.Joysticks)
        {
            player.controllers.AddController(joystick, false);
        }
    }

    /// <summary>
    /// The keyboard and the mouse go together.
    /// </summary>
    public void AssignControllerToPlayer(Controller controller, int playerId)
    {
        Player player = ReInput.players.GetPlayer(playerId);
        if (controller.type == ControllerType.Joystick)
        {
            player.controllers.AddController(controller, false);
            return;
        }
        player.controllers.hasKeyboard = true;
        player.controllers.hasMouse = true;
    }

    /// <summary>
    /// Every player's keyboard, mouse and joystick maps go back to the defaults.
    /// </summary>
    public void ResetControls()
    {
        foreach (Player player in ReInput.players.Players)
        {
            player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
            player.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
            player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
        }
    }
}
