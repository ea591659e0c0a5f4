/*
 * Holds a byte buffer of the size given at construction.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class StateObject
    {
        public StateObject(int bufferSize)
        {
            Buffer = new byte[bufferSize];
        }

        public byte[] Buffer;
    }
}
