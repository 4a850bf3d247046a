using System;

/// <summary>
/// Jukebox discs and tracks. A new save starts with Base and Random.
/// </summary>
[Flags]
public enum Music
{
    Base = 1 << 0,
    Random = 1 << 1,
    Bits = 1 << 2,
    Remix1 = 1 << 3,
    Remix2 = 1 << 4
}

[Serializable]
public class MusicNotification
{
    public Music Music;
    public NotificationData Data;
}
