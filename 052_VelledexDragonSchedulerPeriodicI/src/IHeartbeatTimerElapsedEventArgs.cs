namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// A beat of the heartbeat timer; it carries only the time.
    /// </summary>
    public interface IHeartbeatTimerElapsedEventArgs : ITimerElapsedEventArgs
    {
    } // end of interface
} // end of namespace
