using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Battery timer; each tick raises an event with the current charge level.
    /// </summary>
    public interface IBatteryTimerTask : ITimerTask
    {
        event EventHandler<BatteryTimerElapsedEventArgs> TimerElapsed;
    } // end of interface
} // end of namespace
