/*
 * Holds a logger, two path strings and six other dependencies supplied at construction, and hands
 * each one back unchanged through its own getter. The object does no work of its own: code that
 * receives it through either of its two interfaces pulls whatever it needs from these getters.
 */
using Bootstrap.Interface;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;

namespace Bootstrapper.Installer.Cf {
    /// <summary>
    /// The implementation of the Bootstrapper
    /// </summary>
    public class BootstrapperInstaller : IBootstrapperConsumer, IBootstrapper {
        /// <summary>
        /// All fields are readonly and are set only in the constructor, so every getter returns the
        /// same reference or string for the whole lifetime of the object.
        /// </summary>
        private readonly ILogger _logger;
        private readonly string _targetDevicesPath;
        private readonly string _devicePackageExtractionPath;
        private readonly IDdFileSystemReader _ddFileSystemReader;
        private readonly IDdFileSystemWriter _ddFileSystemWriter;
        private readonly IDevicePackageExtractor _devicePackageExtractor;
        private readonly IDevicePackageRepositoryReader _devicePackageRepositoryReader;
        private readonly IInstalledDevicePackageMetaDataRepository _installedDevicePackageMetaDataRepository;

        /// <summary>
        /// Arguments are stored exactly as given, with no null or path checks. A null passed here
        /// only surfaces later, when a caller uses the value returned by the matching getter.
        /// </summary>
        public BootstrapperInstaller(ILogger logger, string targetDevicesPath, string devicePackageExtractionPath, IDdFileSystemReader ddFileSystemReader, IDdFileSystemWriter ddFileSystemWriter, IDevicePackageExtractor devicePackageExtractor, IDevicePackageRepositoryReader devicePackageRepositoryReader, IInstalledDevicePackageMetaDataRepository installedDevicePackageMetaDataRepository) {
            _logger = logger;
            _targetDevicesPath = targetDevicesPath;
            _devicePackageExtractionPath = devicePackageExtractionPath;
            _ddFileSystemReader = ddFileSystemReader;
            _ddFileSystemWriter = ddFileSystemWriter;
            _devicePackageExtractor = devicePackageExtractor;
            _devicePackageRepositoryReader = devicePackageRepositoryReader;
            _installedDevicePackageMetaDataRepository = installedDevicePackageMetaDataRepository;
        }

        public ILogger GetLogger() {
            return _logger;
        }

        public IDdFileSystemReader GetDdFileSystemReader() {
            return _ddFileSystemReader;
        }

        public IDdFileSystemWriter GetDdFileSystemWriter() {
            return _ddFileSystemWriter;
        }

        /// <summary>
        /// Both path getters return the string exactly as it was passed in, without normalising it
        /// or checking that the path exists.
        /// </summary>
        public string GetTargetDevicesPath() {
            return _targetDevicesPath;
        }

        public string GetDevicePackageExtractionPath() {
            return _devicePackageExtractionPath;
        }

        public IDevicePackageExtractor GetDevicePackageExtractor() {
            return _devicePackageExtractor;
        }

        public IDevicePackageRepositoryReader GetDevicePackageRepositoryReader() {
            return _devicePackageRepositoryReader;
        }

        public IInstalledDevicePackageMetaDataRepository GetInstalledDevicePackageMetaDataRepository() {
            return _installedDevicePackageMetaDataRepository;
        }
    }
}
