namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Read-only view of the monitored process id for listeners.
    /// </summary>
    public interface ITomestoneTimerElapsedEventArgs : ITimerElapsedEventArgs
    {
        int ProcessId { get; }
    } // end of interface
} // end of namespace
