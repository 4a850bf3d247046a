/// <summary>
/// The game's scenes. Each name is the Unity scene name and, for the menus, the FSM state name.
/// </summary>
public enum Scenes
{
    MainMenu,
    PlayMenu,
    SaveFiles,
    Options,
    Controls,
    AssistModeMenu,
    CharacterSelection,
    MultiplayerPopup,
    VictorGame,
    SinglePlayer,
    Album,
    Manual,
    Achievements,
    ActionScreen,
    Jukebox,
    TimeTrialsPopup
}
