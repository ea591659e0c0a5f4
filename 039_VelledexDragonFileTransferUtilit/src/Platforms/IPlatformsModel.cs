using System;
using System.Collections.Generic;

namespace Velledex.Dragon.FileTransferUtility.App.Api.Platforms
{
    /// <summary>
    /// Provides data and operations for platform information.
    /// </summary>
    public interface IPlatformsModel
    {
        #region Properties

        /// <summary>
        /// Occurs when the list of connected platforms were changed.
        /// </summary>
        event EventHandler ConnectedPlatformsListChanged;

        /// <summary>
        /// Gets the platform models.
        /// </summary>
        /// <value>The platform models.</value>
        IEnumerable<IPlatformModel> PlatformModels { get; }
        #endregion
    }
}
