using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Clock timer whose events carry only the tick time.
    /// </summary>
    public interface IClockTimerTask : ITimerTask
   {
       event EventHandler<ClockTimerElapsedEventArgs> TimerElapsed;
   } // end of interface
} // end of namespace
