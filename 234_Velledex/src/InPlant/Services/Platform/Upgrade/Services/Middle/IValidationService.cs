using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// An interface for a service for validating the content of install packages.
    /// </summary>
    public interface IValidationService
    {
        /// <summary>
        /// Validates the specified install package.
        /// </summary>
        /// <param name="installPackage">The install package.</param>
        bool Validate(InstallPackage installPackage);
    }
}
