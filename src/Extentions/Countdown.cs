using UnityEngine.Events;

namespace Extentions
{
    /// <summary>
    /// One timer of TwoWayCountdown. While running it counts RemainingTime down from TotalTime, and
    /// Ended is raised when it reaches zero.
    /// </summary>
    public class Countdown
    {
        public UnityEvent Ended = new UnityEvent();

        public Countdown(float totalTime)
        {
            TotalTime = totalTime;
            RemainingTime = totalTime;
        }

        public float TotalTime { get; }
        public float RemainingTime { get; internal set; }
        public bool IsRunning { get; internal set; }
    }
}
