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

        // Other names the code uses for the same links. USB carries the network protocol as
        // RNDIS or CDC, so Network takes it in with the TCP links.
        All = Any,
        ALL = Any,
        Lan = TcpEthernet,
        Wlan = TcpWiFi,
        Bluetooth = TcpBluetooth,
        Modem = TcpCellular,
        Rndis = Usb,
        Cdc = Usb,
        // The local link a request sender prefers before the TCP ones.
        Transport = Usb,
        Local = Usb,
        Network = Usb | TcpEthernet | TcpWiFi | TcpCellular | TcpBluetooth,
        // A TCP connection, whichever side opened it, runs over one of the TCP links.
        LAN_TCP_OUTGOING = TcpEthernet | TcpWiFi | TcpCellular | TcpBluetooth,
        LAN_TCP_INCOMING = LAN_TCP_OUTGOING,
        // Serial ports, and the serial connections that acknowledge at the application layer.
        MsComSerialPort = Serial,
        WindowsCeSerialPort = Serial,
        ApplicationLayer = Serial,

        // Text-message links, which no connection of this build offers.
        SMS = 0x40,
        SMSRelay = 0x80,
        SMSWIS = 0x100,

        // A platform on this PC, which the configuration application reaches through the shared
        // memory rather than over a link.
        Local_MMF = 0x200,
    }
}
