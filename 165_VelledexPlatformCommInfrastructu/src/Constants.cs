/*
 * Shared identifiers and buffer sizes: a service id string, a TCP input size of 16384 bytes, and
 * serial input and output sizes of 65536 bytes.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public static class Constants
    {
        public const string PlatCommServiceId = "0005D4DF-695D-0777-BD0D-967C4D8B6976";

        public const int ConnectivityTcpInputBufferSize = 16384;

        public const int ConnectivitySerialInputBufferSize = 65536;
        public const int ConnectivitySerialOutputBufferSize = 65536;
    }
}
