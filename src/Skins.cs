using System;

/// <summary>
/// Co-op skins. The 12 skins of the old single skin mask keep its low 12 bits. A skin's bit index
/// (Mathp.FlagToInt) is its skin id and texture layer.
/// </summary>
[Flags]
public enum Skins
{
    None = 0,
    SuperHero = 1 << 0,
    Nuclear = 1 << 1,
    Bread = 1 << 2,
    Fish = 1 << 3,
    Box = 1 << 4,
    Skeleton = 1 << 5,
    Inverted = 1 << 6,
    Fruit = 1 << 7,
    Robot = 1 << 8,
    Pot = 1 << 9,
    Knight = 1 << 10,
    Animals = 1 << 11,
    Christmas = 1 << 12,
    Halloween = 1 << 13,
    Detective = 1 << 14
}

[Serializable]
public class SkinNotification
{
    public Skins Skin;
    public NotificationData Data;
}
