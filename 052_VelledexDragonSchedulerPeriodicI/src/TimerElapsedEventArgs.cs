using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Base for every timer's event data; only subclasses can construct it, and they fix the tick
    /// time.
    /// </summary>
    public abstract class TimerElapsedEventArgs : EventArgs, ITimerElapsedEventArgs
    {
        public DateTime ElapsedTime { get; protected set; }

        protected TimerElapsedEventArgs() {}

        protected TimerElapsedEventArgs(DateTime elapsedTime) : this()
        {
            this.ElapsedTime = elapsedTime;
        } // end of constructor
    } // end of class
} // end of namespace
