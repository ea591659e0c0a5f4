using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Bluetooth timer; each tick raises an event with the radio state.
    /// </summary>
    public interface IBluetoothTimerTask : ITimerTask
    {
        event EventHandler<BluetoothTimerElapsedEventArgs> TimerElapsed;
    } // end of interface
} // end of namespace
