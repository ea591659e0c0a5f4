using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// The interface for controlling the update process.
    /// </summary>
    public interface IUpdateLogic : IProgressSupport
    {
        /// <summary>
        /// Updates the specified contents as defined in the upgrade package via a URI.
        /// </summary>
        /// <param name="uri">The URI of the update package.</param>
        /// <param name="contentIds">A collection of content identifiers.</param>
        /// <param name="restartRequired">False if a restart is need to complete the update process.</param>
        /// <param name="exitRequired">False if the update should continue if other applications are 
        /// running.</param>
        void Update(string uri, IEnumerable<string> contentIds, TaskInterruptRequest interruptRequest, 
            out bool restartRequired, out bool exitRequired);
        /// <summary>
        /// Updates the files found in the update package.
        /// </summary>
        /// <param name="uri">The URI of the update package.</param>
        /// <param name="restartRequired">Should a restart be performed after update.</param>
        /// <param name="exitRequired">Does application should terminate after update.</param>
        void Update(string uri, out bool restartRequired, out bool exitRequired);
    }
}
