using System;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// One step of an install package manifest.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DeployInstallStep))]
    [XmlInclude(typeof(RebootInstallStep))]
    [XmlInclude(typeof(ExitInstallStep))]
    public abstract class InstallStep
    {
    }

    /// <summary>
    /// Deploys the content named by the step.
    /// </summary>
    [Serializable]
    public class DeployInstallStep : InstallStep
    {
        public DeployInstallStep()
        {
        }

        public DeployInstallStep(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// Asks for an OS restart once the package is installed.
    /// </summary>
    [Serializable]
    public class RebootInstallStep : InstallStep
    {
    }

    /// <summary>
    /// Asks the upgrade utility to exit once the package is installed.
    /// </summary>
    [Serializable]
    public class ExitInstallStep : InstallStep
    {
    }
}
