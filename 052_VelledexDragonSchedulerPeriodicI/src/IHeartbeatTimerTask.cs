using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Heartbeat timer whose events carry only the tick time.
    /// </summary>
    public interface IHeartbeatTimerTask : ITimerTask
    {
        event EventHandler<HeartbeatTimerElapsedEventArgs> TimerElapsed;
    } // end of interface
} // end of namespace
