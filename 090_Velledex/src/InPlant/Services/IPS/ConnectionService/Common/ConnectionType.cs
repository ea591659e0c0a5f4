/*
 * Connection kinds as single-bit values that can be OR-ed together.
 */
namespace Velledex.InPlant.Services.IPS.ConnectionService.Common
{
    public enum ConnectionType
    {
        None = 0,
        Usb = 1 << 0,
        Serial = 1 << 1,
        TcpEthernet = 1 << 2,
        TcpWiFi = 1 << 3,
        TcpCellular = 1 << 4,
        TcpBluetooth = 1 << 5,
        /// <summary>
        /// ~(~0 &lt;&lt; 6) sets the low six bits (63), covering every kind.
        /// </summary>
        Any = ~(~0 << 6)
    }
}
