using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// An interface for a service to upgrade content.
    /// </summary>
    public interface IUpdateService : IProgressSupport
    {
        /// <summary>
        /// Updates according to the specified source URI and content identifiers.
        /// </summary>
        /// <param name="uri">The source URI.</param>
        /// <param name="contentIds">The content identifiers.</param>
        /// <param name="restartRequired">Set to true if a restart is required to complete the operation.</param>
        /// <param name="exitRequired">Set to true if upgrade utility is required to terminate.</param>
        void Update(string uri, IEnumerable<string> contentIds, out bool restartRequired, out bool exitRequired);
    }
}
