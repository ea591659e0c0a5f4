using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// An interface for a service to remove content from the upgrade service
    /// </summary>
    public interface IDeleteService : IProgressSupport, IStateSupport
    {
        /// <summary>
        /// Deletes the specified content.
        /// </summary>
        /// <param name="contentId">The content identifier.</param>
        /// <param name="restartRequired">Set to true if a restart is required to complete the operation.</param>
        void Delete(string contentId, out bool restartRequired);
    }
}
