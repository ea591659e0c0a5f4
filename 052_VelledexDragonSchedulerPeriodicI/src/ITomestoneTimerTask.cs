using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Process-monitoring timer; the watched process id can be reassigned through the task.
    /// </summary>
    public interface ITomestoneTimerTask : ITimerTask
    {
        int ProcessId { get; set; }

        event EventHandler<TomestoneTimerElapsedEventArgs> TimerElapsed;
    } // end of interface
} // end of namespace
