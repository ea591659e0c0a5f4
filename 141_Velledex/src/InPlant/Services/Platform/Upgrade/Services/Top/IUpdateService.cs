namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    using System.Collections.Generic;

    using Velledex.InPlant.Services.Platform.Upgrade.Common;

    /// <summary>
    /// Represents the update service.
    /// </summary>
    public interface IUpdateService : IProgressSupport
    {
        /// <summary>
        /// Updates the contents.
        /// </summary>
        /// <param name="uri">
        /// The URI.
        /// </param>
        /// <param name="contentIds">
        /// The content names.
        /// </param>
        /// <param name="restartRequired">
        /// Set to <c>true</c> if a restart is required, otherwise <c>false</c>.
        /// </param>
        /// <param name="exitRequired">Set to <c>true</c> if the consumer of this service should exit on completion; otherwise, <c>false</c>.</param>
        void Update(string uri, IEnumerable<string> contentIds, out bool restartRequired, out bool exitRequired);
    }
}
