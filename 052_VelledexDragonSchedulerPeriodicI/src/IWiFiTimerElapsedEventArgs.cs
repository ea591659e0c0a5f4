namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Wi-Fi tick data whose signal level listeners may also overwrite.
    /// </summary>
    public interface IWiFiTimerElapsedEventArgs : ITimerElapsedEventArgs
    {
        WiFiLevel Level { get; set; }
    } // end of interface
} // end of namespace
