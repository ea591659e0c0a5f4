using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// The signature of an install package and the steps that install it, in order.
    /// </summary>
    [Serializable]
    public class InstallPackageManifest
    {
        public InstallPackageManifest()
        {
        }

        public InstallPackageManifest(InstallPackageSignature signature, InstallStep[] installSteps)
        {
            Signature = signature;
            InstallSteps = installSteps;
        }

        public InstallPackageSignature Signature { get; set; }

        public InstallStep[] InstallSteps { get; set; }
    }
}
