/*
 * Declares a disposable topology reporter that is started through StartReporting.
 */
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface ITopologyReporter : IDisposableResource
    {
        void StartReporting();
    }
}
