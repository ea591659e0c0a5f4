using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// An interface for a service for creating objects from a serialization format.
    /// </summary>
    public interface IOrmService
    {
        /// <summary>
        /// Instantiates the install package with specified identifier.
        /// </summary>
        /// <param name="installPackageId">The install package unique identifier.</param>
        /// <returns>Install package instance.</returns>
        InstallPackage Instantiate(string installPackageId);
    }
}
