/// <summary>
/// At start, gets the Rewired player for the configured ID and picks its last active controller or
/// first joystick, then reads that controller's first template if one exists.
/// </summary>
public class PlayerControllerTemplate : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private int _playerID;

    private Rewired.Player _player;

    private void Start()
    {
        _player = Rewired.ReInput.players.GetPlayer(_playerID);

        var controller = GetCurrentController();

        if (controller == null)
        {
            return;
        }

        if (controller.templateCount == 0)
        {
            return;
        }

        var template = controller.Templates[0];
    }

    private Rewired.Controller GetCurrentController()
    {
        var currentController = _player.controllers.GetLastActiveController();

        // Falls back to the first assigned joystick when no controller has been used yet, and
        // returns null when there is none.
        if (currentController != null)
        {
            return currentController;
        }
        else if (_player.controllers.joystickCount > 0)
        {
            return _player.controllers.Joysticks[0];
        }

        return null;
    }
}
