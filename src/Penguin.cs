/// <summary>
/// The penguin a player controls; stored as an int in PlayerManager's network variables.
/// </summary>
public enum Penguin
{
    None = 0,
    Bread,
    Fred
}
