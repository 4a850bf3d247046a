using System;

/// <summary>
/// What the penguin is standing on, set from the tags of the ground it touches.
/// </summary>
[Flags]
public enum PenguinFlags
{
    None = 0,
    OnIce = 1,
    OnMovablePlatform = 2,
    OnDestructableBlock = 4
}
