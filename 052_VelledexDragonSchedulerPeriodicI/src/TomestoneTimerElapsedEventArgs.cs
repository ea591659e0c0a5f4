using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Event data naming the monitored process; the id cannot change once created.
    /// </summary>
    public class TomestoneTimerElapsedEventArgs : TimerElapsedEventArgs, ITomestoneTimerElapsedEventArgs
    {
        public int ProcessId { get; private set; }

        public TomestoneTimerElapsedEventArgs(DateTime elapsedTime, int processId) : base(elapsedTime)
        {
            this.ProcessId = processId;
        } // end of constructor
    } // end of class
} // end of namespace
