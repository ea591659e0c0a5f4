using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Event data for a Wi-Fi tick; the signal level is required at construction.
    /// </summary>
    public class WiFiTimerElapsedEventArgs : TimerElapsedEventArgs, IWiFiTimerElapsedEventArgs
    {
        /// <summary>
        /// Values span Off through Excellent, as listed in WiFiLevel.
        /// </summary>
        public WiFiLevel Level { get; set; }

        public WiFiTimerElapsedEventArgs(DateTime elapsedTime, WiFiLevel level) : base(elapsedTime)
        {
            this.Level = level;
        } // end of constructor
    } // end of class
} // end of namespace
