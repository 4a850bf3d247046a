using System;

/// <summary>
/// One bit per achievement. The base 20 come first; the six after them were added later and are
/// left out of Complete100.
/// </summary>
[Flags]
public enum Achievements
{
    None = 0,
    Mision1 = 1 << 0,
    Mision2 = 1 << 1,
    Mision3 = 1 << 2,
    Mision4 = 1 << 3,
    AllMisions = 1 << 4,
    ReachMines = 1 << 5,
    ReachWind = 1 << 6,
    ReachLastZone = 1 << 7,
    Fall100M = 1 << 8,
    TalkAllNPC = 1 << 9,
    CollectAllPhtos = 1 << 10,
    CompleteManual = 1 << 11,
    FinishSingle = 1 << 12,
    FinishMulty = 1 << 13,
    Complete100 = 1 << 14,
    PlayRPS = 1 << 15,
    RunOutStamina = 1 << 16,
    NoFall100 = 1 << 17,
    CompleteGame2H = 1 << 18,
    Ball5Times = 1 << 19,
    AllMoles = 1 << 20,
    Speedrun2 = 1 << 21,
    AllPlatinum = 1 << 22,
    AllMusic = 1 << 23,
    AllTrials = 1 << 24,
    AllSkinsSingle = 1 << 25
}

[Serializable]
public class AchievementNotification
{
    public Achievements Achievement;
    public NotificationData Data;
}
