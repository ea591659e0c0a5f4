using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Clock ticks carry only the tick time, with no reading.
    /// </summary>
    public class ClockTimerElapsedEventArgs : TimerElapsedEventArgs, IClockTimerElapsedEventArgs
    {
        public ClockTimerElapsedEventArgs(DateTime elapsedTime) : base(elapsedTime) { }
    } // end of class
} // end of namespace
