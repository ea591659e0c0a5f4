namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Off is zero, so an unassigned field reads as Off.
    /// </summary>
    public enum BluetoothLevel
    {
        Off = 0,
        Disconnected = 1,
        Connected = 2
    } // end of enum
} // end of namespace
