using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    /// <summary>
    /// Writes device packages as .ddpkg files into a repository folder.
    /// </summary>
    public interface IDevicePackageRepositoryWriter
    {
        string DdPackageRepositoryPath { get; }

        void Put(DevicePackage devicePackage);
    }
}
