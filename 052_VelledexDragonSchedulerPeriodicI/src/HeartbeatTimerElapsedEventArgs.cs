using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Heartbeat ticks carry only the tick time, with no reading.
    /// </summary>
    public class HeartbeatTimerElapsedEventArgs : TimerElapsedEventArgs, IHeartbeatTimerElapsedEventArgs
    {
        public HeartbeatTimerElapsedEventArgs(DateTime elapsedTime) : base(elapsedTime) { }
    } // end of class
} // end of namespace
