using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Animation timer whose period can change while running and stop on its own.
    /// </summary>
    public interface IGlyphTimerTask : ITimerTask
    {
        event EventHandler<GlyphTimerElapsedEventArgs> TimerElapsed;
        /// <summary>
        /// Interval units are not fixed by this contract.
        /// </summary>
        void Change(int period);
        void StopAfter(TimeSpan duration);
    } // end of interface
} // end of namespace
