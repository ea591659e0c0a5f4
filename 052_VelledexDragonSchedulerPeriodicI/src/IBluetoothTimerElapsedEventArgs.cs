namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Bluetooth tick data whose radio state listeners may also overwrite.
    /// </summary>
    public interface IBluetoothTimerElapsedEventArgs : ITimerElapsedEventArgs
    {
        BluetoothLevel Level { get; set; }
    } // end of interface
} // end of namespace
