using Velledex.Dragon.Device.Interface;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Battery tick data whose charge level listeners may also overwrite.
    /// </summary>
    public interface IBatteryTimerElapsedEventArgs : ITimerElapsedEventArgs
    {
        BatteryLevel Level { get; set; }
    } // end of interface
} // end of namespace
