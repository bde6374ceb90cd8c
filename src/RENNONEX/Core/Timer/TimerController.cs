/*
 * Keeps TimerItems by name. StartTimer copies Duration into TimeLeft, sets Running and clears
 * State. Update counts running timers down and, at zero, stops them and sets State. A timer must
 * be added with AddTimer before StartTimer does anything. For a name that was not added, the other
 * methods do nothing, the checks answer false and TimerTimeLeft answers zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;

namespace RENNONEX.Core.Timer
{
    /// <summary>
    /// Named countdown timers, counted down by the WidgetManager.
    /// CheckTimer answers true while a timer is not counting (it has run out, was stopped or never started);
    /// CheckTimerState answers true once a timer has run out (or SetTimerState), until it is started again or reset.
    /// </summary>
    public class TimerController : ITimerController
    {
        private class TimerItem
        {
            /// <summary>
            /// Kept so the timer can be restarted, while TimeLeft is the part Update counts down.
            /// </summary>
            public TimeSpan Duration;
            public TimeSpan TimeLeft;
            public bool Running;
            public bool State;
        }

        private Dictionary<string, TimerItem> timers = new Dictionary<string, TimerItem>();

        public void AddTimer(string name, TimeSpan duration)
        {
            TimerItem timer;
            // For a known name only Duration changes. A running timer keeps its TimeLeft, and the
            // new duration applies from the next start.
            if (timers.TryGetValue(name, out timer))
                timer.Duration = duration;
            else
                timers.Add(name, new TimerItem() { Duration = duration });
        }

        public void RemoveTimer(string name)
        {
            timers.Remove(name);
        }

        public void StartTimer(string name)
        {
            TimerItem timer;
            if (timers.TryGetValue(name, out timer))
            {
                timer.TimeLeft = timer.Duration;
                timer.Running = true;
                timer.State = false;
            }
        }

        public void StartTimer(string name, TimeSpan time)
        {
            TimerItem timer;
            if (timers.TryGetValue(name, out timer))
            {
                // The new time replaces Duration, so later StartTimer(name) calls use it too.
                timer.Duration = time;
                StartTimer(name);
            }
        }

        public void StopTimer(string name)
        {
            TimerItem timer;
            // State and TimeLeft stay as they were, so afterwards CheckTimer answers true but
            // CheckTimerState does not turn true. TimerTimeLeft answers zero.
            if (timers.TryGetValue(name, out timer))
                timer.Running = false;
        }

        public bool CheckTimer(string name)
        {
            TimerItem timer;
            if (timers.TryGetValue(name, out timer))
                return !timer.Running;
            // A name that was never added answers false, not true.
            return false;
        }

        public bool CheckTimerState(string name)
        {
            TimerItem timer;
            if (timers.TryGetValue(name, out timer))
                return timer.State;
            return false;
        }

        public void ResetTimerState(string name)
        {
            TimerItem timer;
            if (timers.TryGetValue(name, out timer))
                timer.State = false;
        }

        public void SetTimerState(string name)
        {
            TimerItem timer;
            if (timers.TryGetValue(name, out timer))
                timer.State = true;
        }

        public TimeSpan TimerTimeLeft(string name)
        {
            TimerItem timer;
            if (timers.TryGetValue(name, out timer) && timer.Running)
                return timer.TimeLeft;
            return TimeSpan.Zero;
        }

        public void Update(GameTime gameTime)
        {
            foreach (TimerItem timer in timers.Values)
            {
                if (timer.Running)
                {
                    timer.TimeLeft -= gameTime.ElapsedGameTime;
                    // For example, with 100 ms left and frames of 16.7 ms, the sixth Update
                    // reaches -0.2 ms. The timer is then clamped to zero, stopped and State is
                    // set.
                    if (timer.TimeLeft <= TimeSpan.Zero)
                    {
                        timer.TimeLeft = TimeSpan.Zero;
                        timer.Running = false;
                        timer.State = true;
                    }
                }
            }
        }
    }
}
