using System;

/// <summary>
/// Manual pages. The first page is None, which HasFlag always reports as unlocked.
/// </summary>
[Flags]
public enum ManualPages
{
    None = 0,
    Swing = 1 << 0,
    Grab = 1 << 1,
    Mines = 1 << 2,
    Ice = 1 << 3,
    Wind = 1 << 4,
    Assist = 1 << 5,
    Emotes = 1 << 6
}

[Serializable]
public class ManualNotification
{
    public ManualPages ManualPage;
    public NotificationData Data;
}
