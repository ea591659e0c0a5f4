using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Event data for a Bluetooth tick; the radio state is required at construction.
    /// </summary>
    public class BluetoothTimerElapsedEventArgs : TimerElapsedEventArgs, IBluetoothTimerElapsedEventArgs
    {
        /// <summary>
        /// Values are Off, Disconnected or Connected.
        /// </summary>
        public BluetoothLevel Level { get; set; }

        public BluetoothTimerElapsedEventArgs(DateTime elapsedTime, BluetoothLevel level) : base(elapsedTime)
        {
            this.Level = level;
        } // end of constructor
    } // end of class
} // end of namespace
