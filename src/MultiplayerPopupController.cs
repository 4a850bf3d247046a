/*
 * Offers local, host or join play. Host and join lock UI input and start a login. The login's
 * failure callback unlocks input; its success callback also starts hosting or joining and then
 * switches to character selection. Login listeners are added in Start and removed in Exit, which
 * also unloads this popup scene.
 */
using CharacterSelectionController = UIControllers.CharacterSelectionController;

public class MultiplayerPopupController : UIControllers.UIController
{
    /// <summary>
    /// Records which button began the pending login so LogInSuccess can pick host or client; each
    /// click sets one flag and clears the other.
    /// </summary>
    private bool _hostClickerd;
    private bool _clientClickerd;

    private void Start()
    {
        base.Start();
        EOSLoginController.Instance.LoginSuccess.AddListener(LogInSuccess);
        EOSLoginController.Instance.LoginFailed.AddListener(LoginFailed);
    }

    public override void Exit()
    {
        base.Exit();
        EOSLoginController.Instance.LoginSuccess.RemoveListener(LogInSuccess);
        EOSLoginController.Instance.LoginFailed.RemoveListener(LoginFailed);
        StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.MultiplayerPopup);
    }

    public override void ManageCancelInput()
    {
        base.ManageCancelInput();
        // Cancelling also unloads the character selection scene.
        StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.CharacterSelection);
    }

    public void OnLocalClicked()
    {
        CharacterSelectionController.Instance.StartSelection();
        UnityEngine.Object.FindObjectsOfType<CheckControllerConnected>()[0].SetActive(true);
        StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.CharacterSelect);
    }

    public void OnHostClicked()
    {
        _hostClickerd = true;
        _clientClickerd = false;
        // Stays disabled until LoginFailed or LogInSuccess re-enables it, which blocks further
        // clicks while login runs.
        _eventSystem.enabled = false;
        EOSLoginController.Instance.StartLogin();
    }

    public void OnJoinClicked()
    {
        _clientClickerd = true;
        _hostClickerd = false;
        _eventSystem.enabled = false;
        EOSLoginController.Instance.StartLogin();
    }

    private void LoginFailed()
    {
        _hostClickerd = false;
        _clientClickerd = false;
        _eventSystem.enabled = true;
    }

    private void LogInSuccess()
    {
        StaticInstance<GameManager>.Instance.IsLoggedIn = true;
        if (_hostClickerd)
            EOSLobby.Instance.StartHost();
        else if (_clientClickerd)
            EOSLobby.Instance.StartClient();
        _eventSystem.enabled = true;
        CharacterSelectionController.Instance.StartSelection();
        StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.CharacterSelect);
    }
}
