namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// A tick of the clock timer; it carries only the time.
    /// </summary>
    public interface IClockTimerElapsedEventArgs : ITimerElapsedEventArgs
    {
    } // end of interface
} // end of namespace
