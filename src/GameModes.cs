/// <summary>
/// Values of GameManager.GameMode: 0 is co-op, 1 single player.
/// </summary>
public static class GameModes
{
    public const int Cooperative = 0;
}
