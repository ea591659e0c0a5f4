/*
 * Contract for deleting content by ID, with progress reporting and resumable state snapshots.
 */
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    public interface IDeleteService : IProgressSupport, IStateSupport
    {
        void Delete(string contentId, out bool restartRequired);
    }
}
