using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Wi-Fi timer; each tick raises an event with the signal level.
    /// </summary>
    public interface IWiFiTimerTask : ITimerTask
    {
        event EventHandler<WiFiTimerElapsedEventArgs> TimerElapsed;
    } // end of interface
} // end of namespace
