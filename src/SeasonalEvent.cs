using System;
using UnityEngine;

public enum SeasonalEvent
{
    None,
    Halloween,
    Christmas
}

/// <summary>
/// An event's window; x is the day and y the month.
/// </summary>
[Serializable]
public class EventInfo
{
    public Vector2Int StartDate;
    public Vector2Int FinishDate;
    public SeasonalEvent EventName;
}
