using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Common read-only view of the tick time shared by every timer event.
    /// </summary>
    public interface ITimerElapsedEventArgs
    {
        DateTime ElapsedTime { get; }
    } // end of interface
} // end of namespace
