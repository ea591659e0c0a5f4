/*
 * Contract for installing content taken from an extracted install package, and for uninstalling
 * it.
 */
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    public interface IDeploymentService
    {
        void Install(string installPackageId, Content content);

        void Uninstall(Content content);
    }
}
