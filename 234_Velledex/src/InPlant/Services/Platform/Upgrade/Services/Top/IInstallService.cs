using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// An interface for an install service.
    /// </summary>
    public interface IInstallService : IStateSupport, IProgressSupport
    {
        /// <summary>
        /// Installs the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="restartRequired">Set to true if a restart is required to complete the operation.</param>
        /// <param name="exitRequired">Set to true if upgrade utility is required to terminate.</param>
        void Install(string uri, out bool restartRequired, out bool exitRequired);

        /// <summary>
        /// Installs the specified URI and specific content.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="contentIds">The content unique identifiers.</param>
        /// <param name="restartRequired">Set to true if a restart is required to complete the operation.</param>
        /// <param name="exitRequired">Set to true if upgrade utility is required to terminate.</param>
        void Install(string uri, IEnumerable<string> contentIds, out bool restartRequired, out bool exitRequired);
    }
}
