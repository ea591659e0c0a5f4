namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    using System;
    using Velledex.InPlant.Services.Platform.Upgrade.Common;

    /// <summary>
    /// An interface for the application transfer service.
    /// </summary>
    public interface ITransferService : IStateSupport, IProgressSupport
    {
        /// <summary>
        /// Transfers an application image.
        /// </summary>
        /// <param name="uri">The URI of the update image.</param>
        /// <param name="installPackageId">The install package ID.</param>
        void Transfer(Uri uri, string installPackageId);
    }
}
