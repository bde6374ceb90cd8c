/*
 * Manages timers identified by name: each is added with a duration, started (optionally with a new
 * time) or stopped, and queried by name for its state and remaining time.
 */
using System;

namespace RENNONEX.Core.Interfaces
{
    public interface ITimerController
    {
        void AddTimer(string name, TimeSpan duration);
        void RemoveTimer(string name);
        void StartTimer(string name);
        void StartTimer(string name, TimeSpan time);
        void StopTimer(string name);
        bool CheckTimerState(string name);
        bool CheckTimer(string name);
        void ResetTimerState(string name);
        void SetTimerState(string name);
        TimeSpan TimerTimeLeft(string name);
    }
}
