namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Types
{
    /// <summary>
    /// The kind of a content as the screens group it. The data resolver maps it to and from the
    /// content types of the registration files and packages.
    /// </summary>
    public enum Content
    {
        NONE,
        Any,
        NotApplicable,
        Unknown,
        Application,
        ApplicationUpdate,
        AppBinary,
        AppCollector,
        AppCollectorBinary,
        Collector,
        CollectorBinary,
        OperatingSystem,
        OsUpdate,
        OSUpdate,
        OsBinary,
        Firmware,
        FirmwareBinary,
        ControllerFirmware,
        ControllerPsm,
        Swappable,
        DD,
        DDBinary,
        DdPackage,
        DigitalDevice,
        DeviceDriver,
        DeviceDriverUpdate,
        DriverDeployment,
        DriverDeploymentUpdate,
        FDTCatalog,
        Package,
        PackageConsolidation,
        Picklist,
        Kba,
        Manual,
        License,
        ServiceContract,
        ServiceContractUpdate,
        Security,
        LanguagePack,
        ConfigurationTemplate,
        GeneralPurposeFile,
        Playbook,
        FileDefinition,
        DordanorUpdateIdentification,
        InstallationFile,
        Setup,
        UtilityAssembly,
        UtilityFactoryStandard,
        UtilityPackageInstaller
    }
}
