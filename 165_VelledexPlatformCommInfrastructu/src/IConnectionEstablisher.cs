/*
 * Requests a connection to, or a disconnection from, a platform given by name.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public interface IConnectionEstablisher
    {
        void RequestForConnection(string platformName);

        void RequestForDisconnection(string platformName);
    }
}
