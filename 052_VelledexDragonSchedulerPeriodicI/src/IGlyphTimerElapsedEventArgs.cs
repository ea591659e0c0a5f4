namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Read-only view of the animation frame index for listeners.
    /// </summary>
    public interface IGlyphTimerElapsedEventArgs : ITimerElapsedEventArgs
    {
        int ImageIndex { get; }
    } // end of interface
} // end of namespace
