/// <summary>
/// Events of the UI state machine. GameManager.SendEvent sends the name as the PlayMaker FSM event.
/// </summary>
public enum UIStateMachineEvents
{
    Game,
    MainMenu,
    PlayMenu,
    CharacterSelect,
    MultiplayerPopup,
    TimeTrialsPopup,
    Pause,
    Credits,
    Halloween,
    BellHouse,
    Laboratory
}
