using System;
using System.Collections.Generic;
using UnityEngine;

public class SeasonalEvents : MonoBehaviour
{
    public static SeasonalEvents Instance;

    [SerializeField] private List<EventInfo> _events;

    private SeasonalEvent _currentEvent;
    public SeasonalEvent CurrentEvent => _currentEvent;

    /// <summary>
    /// Picks the first listed event whose window contains today. StartDate and FinishDate hold the
    /// day in x and the month in y. With no match, CurrentEvent keeps its default.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        foreach (var eventInfo in _events)
        {
            int startYear = DateTime.Today.Year;
            int finishYear = DateTime.Today.Year;

            // Handles windows that cross the new year. For Dec 20 to Jan 6 checked on Jan 3, the
            // start moves to last year's Dec 20; checked in December, the finish moves to next year.
            if (eventInfo.StartDate.y > eventInfo.FinishDate.y)
            {
                if (DateTime.Today.Month <= eventInfo.FinishDate.y) startYear--;
                else finishYear++;
            }

            DateTime starDate = new DateTime(startYear, eventInfo.StartDate.y, eventInfo.StartDate.x);
            DateTime finishDate = new DateTime(finishYear, eventInfo.FinishDate.y, eventInfo.FinishDate.x);

            if (DateTime.Today >= starDate && DateTime.Today <= finishDate)
            {
                _currentEvent = eventInfo.EventName;
                return;
            }
        }
    }
}
