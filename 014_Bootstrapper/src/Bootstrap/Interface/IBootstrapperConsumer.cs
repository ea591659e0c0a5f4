using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;

namespace Bootstrap.Interface
{
    /// <summary>
    /// The dependencies and folders the device package installation routine takes from its
    /// bootstrapper.
    /// </summary>
    public interface IBootstrapperConsumer
    {
        ILogger GetLogger();

        IDdFileSystemReader GetDdFileSystemReader();

        IDdFileSystemWriter GetDdFileSystemWriter();

        string GetTargetDevicesPath();

        string GetDevicePackageExtractionPath();

        IDevicePackageExtractor GetDevicePackageExtractor();

        IDevicePackageRepositoryReader GetDevicePackageRepositoryReader();

        IInstalledDevicePackageMetaDataRepository GetInstalledDevicePackageMetaDataRepository();
    }
}
