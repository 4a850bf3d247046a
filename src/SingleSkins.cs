using System;

/// <summary>
/// Single-player skins. They sat in bits 12 to 16 of the old skin mask, and the migration in
/// CollectablesManager shifts them down to bits 0 to 4.
/// </summary>
[Flags]
public enum SingleSkins
{
    None = 0,
    Skin1 = 1 << 0,
    Skin2 = 1 << 1,
    Skin3 = 1 << 2,
    Skin4 = 1 << 3,
    Skin5 = 1 << 4
}

[Serializable]
public class SingleSkinNotification
{
    public SingleSkins Skin;
    public NotificationData Data;
}
