using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// An interface for a service for deploying upgrade content.
    /// </summary>
    public interface IDeploymentService
    {
        /// <summary>
        /// Installs the specified content.
        /// </summary>
        /// <param name="installPackageId">The install package unique identifier.</param>
        /// <param name="content">The content to install.</param>
        void Install(string installPackageId, Content content);

        /// <summary>
        /// Uninstalls the specified content.
        /// </summary>
        /// <param name="content">The content.</param>
        void Uninstall(Content content);
    }
}
