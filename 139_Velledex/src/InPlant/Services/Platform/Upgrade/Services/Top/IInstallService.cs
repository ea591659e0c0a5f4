/*
 * Contract for an installer that also carries state and progress support, with overloads for a
 * whole package or a listed subset, reporting restart and exit needs.
 */
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    public interface IInstallService : IStateSupport, IProgressSupport
    {
        void Install(string uri, out bool restartRequired,out bool exitRequired);

        void Install(string uri, IEnumerable<string> contentIds, out bool restartRequired, out bool exitRequired);
    }
}
