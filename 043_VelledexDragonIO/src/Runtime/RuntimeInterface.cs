namespace Velledex.Dragon.Runtime.Interface
{
    /// <summary>
    /// When the runtime host starts a task: with the device, or only when asked. Stored as a
    /// number; Manual, 1, is what a record without the value reads as.
    /// </summary>
    public enum HostStart
    {
        Autostart = 0,
        Manual = 1
    }

    /// <summary>
    /// The state the runtime host last recorded for a task, stored by name.
    /// </summary>
    public enum HostState
    {
        Unknown,
        Visible,
        Hidden
    }
}
