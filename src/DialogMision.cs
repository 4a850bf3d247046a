using System;

/// <summary>
/// Mission goals reached, one bit each; saved under "DialogMisions".
/// </summary>
[Flags]
public enum DialogMision
{
    None = 0,
    Ball_Grabbed = 1 << 0,
    Seal_Grabbed = 1 << 1,
    Canvas_Grabbed = 1 << 2,
    Jeff_Grabbed = 1 << 3,
    Ball_Delivered = 1 << 4,
    Seal_Delivered = 1 << 5,
    Canvas_Delivered = 1 << 6,
    Jeff_Delivered = 1 << 7,
    Completed_Album = 1 << 8
}
