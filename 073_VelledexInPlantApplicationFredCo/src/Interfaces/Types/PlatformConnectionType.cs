namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Types
{
    /// <summary>
    /// A link over which a platform is connected to this PC. A TREX is connected through its USB
    /// cable, over which PlatformComm runs its network link; the screens call that one live
    /// connection Usb, USB, UsbSerial, Network or Live.
    /// </summary>
    public enum PlatformConnectionType
    {
        None,
        NoConnection,
        Usb,
        USB = Usb,
        UsbSerial = Usb,
        Network = Usb,
        Live = Usb,
        Serial,
        Ethernet,
        Wifi,
        Bluetooth,
        Socket,
        Cradle,
        NamedPipes,
        Dragon,
        All
    }
}
