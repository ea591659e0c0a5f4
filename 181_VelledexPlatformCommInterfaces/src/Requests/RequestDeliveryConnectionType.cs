namespace Velledex.PlatformComm.Interfaces.Requests
{
    using System;

    /// <summary>
    /// Type of delivery in terms of connection
    /// </summary>
    [Flags]
    public enum RequestDeliveryConnectionType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Connection is USB
        /// </summary>
        Usb = 1,

        /// <summary>
        /// Connection is serial
        /// </summary>
        Serial = 2,

        /// <summary>
        /// Connection is TREX USB
        /// </summary>
        TrexUsb = 3,

        /// <summary>
        /// Connection is Ethernet
        /// </summary>
        TcpEthernet = 4,

        /// <summary>
        /// Connection is WiFi
        /// </summary>
        TcpWiFi = 4 << 1,

        /// <summary>
        /// Connection is Cellular
        /// </summary>
        TcpCellular = 4 << 2,

        /// <summary>
        /// Connection is Bluetooth
        /// </summary>
        TcpBluetooth = 4 << 3,

        /// <summary>
        /// Any connection type.
        /// </summary>
        UseBestFit = TcpEthernet | TcpWiFi | TcpCellular | TcpBluetooth | Usb | Serial | TrexUsb,

        // Other names the callers use for any connection type.
        All = UseBestFit,
        AllConnectionTypes = UseBestFit
    }

}
