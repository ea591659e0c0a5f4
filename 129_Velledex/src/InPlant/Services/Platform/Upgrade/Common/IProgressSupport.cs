namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    using System;

    /// <summary>
    /// Provides support for calculating download/install progress.
    /// </summary>
    public interface IProgressSupport
    {
        /// <summary>
        /// Raised when the value returned by GetPercentage may have changed.
        /// </summary>
        event EventHandler ProgressChanged;

        double GetPercentage();
    }
}
