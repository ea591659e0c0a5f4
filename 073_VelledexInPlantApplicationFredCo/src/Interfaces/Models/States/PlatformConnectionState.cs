namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States
{
    /// <summary>
    /// Whether a platform is connected to this PC now (Connected, Online), reachable through its
    /// registration file (Reachable) or not.
    /// </summary>
    public enum PlatformConnectionState
    {
        None,
        NoConnection,
        NotConnected,
        Disconnected,
        NotReachable,
        Reachable,
        Connected,
        Online = Connected,
        SerialNumberConflict
    }
}
