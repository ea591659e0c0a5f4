using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    /// <summary>
    /// Flags, so values can be combined; Any is all six channels.
    /// </summary>
    [Flags]
    public enum ConnectionType
    {
        None = 0x00,
        Usb = 0x01,
        Serial = 0x02,
        TcpEthernet = 0x04,
        TcpWiFi = 0x08,
        TcpCellular = 0x10,
        TcpBluetooth = 0x20,
        Any = Usb | Serial | TcpEthernet | TcpWiFi | TcpCellular | TcpBluetooth,
    }
}
