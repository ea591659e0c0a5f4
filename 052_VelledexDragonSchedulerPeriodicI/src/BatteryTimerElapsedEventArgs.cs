/*
 * Battery timer event data: the base class stores the elapsed time, and this class adds a settable
 * BatteryLevel.
 */
using System;
using Velledex.Dragon.Device.Interface;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    public class BatteryTimerElapsedEventArgs : TimerElapsedEventArgs, IBatteryTimerElapsedEventArgs
    {
        public BatteryLevel Level { get; set; }

        public BatteryTimerElapsedEventArgs(DateTime elapsedTime) : base(elapsedTime) { }
        /// <summary>
        /// Chains to the one-argument constructor, so ElapsedTime is set before Level.
        /// </summary>
        public BatteryTimerElapsedEventArgs(DateTime elapsedTime, BatteryLevel level) : this(elapsedTime)
        {
            this.Level = level;
        } // end of constructor
    } // end of class
} // end of namespace
