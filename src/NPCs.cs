using System;

/// <summary>
/// Co-op characters talked to, saved under "NPCsMultiTalked".
/// </summary>
[Flags]
public enum MultiplayerNPCs
{
    None = 0,
    Kids = 1 << 0,
    Seal = 1 << 1,
    Painter = 1 << 2,
    Jeff = 1 << 3,
    Laundry = 1 << 4
}

/// <summary>
/// Single-player characters talked to, saved under "NPCsSingleTalked".
/// </summary>
[Flags]
public enum SingleplayerNPCs
{
    None = 0,
    Mole = 1 << 0,
    Miner = 1 << 1
}
