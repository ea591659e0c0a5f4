/*
 * Lets callers add connection managers to a composite, and remove them, while it runs.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public interface ICompositeConnectionManager
    {
        void AddManager(IConnectionManager connectionManager);
        void RemoveManager(IConnectionManager connectionManager);
    }
}
