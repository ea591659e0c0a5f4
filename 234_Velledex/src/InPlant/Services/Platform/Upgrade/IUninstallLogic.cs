using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// The interface for controlling the uninstall process.
    /// </summary>
    public interface IUninstallLogic : IProgressSupport
    {
        /// <summary>
        /// Uninstalls the specified contents based on the specified content key data.
        /// </summary>
        /// <param name="contentIds">The contents to unisntall.</param>
        /// <param name="restartRequired">False if a restart is needed to complete the uninstall process.</param>
        void Uninstall(IEnumerable<string> contentIds, out bool restartRequired);
    }
}
