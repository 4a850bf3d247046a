using System.Collections.Generic;
using UnityEngine;

namespace Extentions
{
    /// <summary>
    /// Runs the boss-stage countdowns on scaled time: a started countdown runs down and raises Ended
    /// at zero, and a restarted one is wound back to its full time. Every method accepts a null
    /// countdown, because a map can be disabled or destroyed before it has created one.
    /// </summary>
    public class TwoWayCountdown : StaticInstance<TwoWayCountdown>
    {
        private readonly List<Countdown> _countdowns = new List<Countdown>();

        /// <summary>
        /// The new countdown is full and stopped until StartTimer.
        /// </summary>
        public Countdown StartNewTimer(float seconds)
        {
            var countdown = new Countdown(seconds);
            _countdowns.Add(countdown);
            return countdown;
        }

        public void StartTimer(Countdown countdown)
        {
            if (countdown == null) return;
            countdown.IsRunning = true;
        }

        public void StopTimer(Countdown countdown)
        {
            if (countdown == null) return;
            countdown.IsRunning = false;
        }

        public void RestartTimer(Countdown countdown)
        {
            if (countdown == null) return;
            countdown.RemainingTime = countdown.TotalTime;
        }

        public void DeleteCountdown(Countdown countdown)
        {
            if (countdown == null) return;
            countdown.IsRunning = false;
            _countdowns.Remove(countdown);
        }

        private void Update()
        {
            // Indexed, because an Ended listener may stop, rewind or delete countdowns.
            for (int i = 0; i < _countdowns.Count; i++)
            {
                Countdown countdown = _countdowns[i];
                if (!countdown.IsRunning) continue;

                countdown.RemainingTime -= Time.deltaTime;
                if (countdown.RemainingTime <= 0)
                {
                    countdown.RemainingTime = 0;
                    countdown.IsRunning = false;
                    countdown.Ended?.Invoke();
                }
            }
        }
    }
}
