using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Progress support interface.
    /// </summary>
    public interface IProgressSupport
    {
        /// <summary>
        /// Occurs when progress is changed.
        /// </summary>
        event EventHandler ProgressChanged;

        /// <summary>
        /// Retrieves the current progress.
        /// </summary>
        /// <returns>The current progress.</returns>
        double GetPercentage();
    }
}
