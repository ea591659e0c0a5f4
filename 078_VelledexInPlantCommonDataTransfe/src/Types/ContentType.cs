/*
 * Serializable list of content and application categories. The members have no explicit values, so
 * each number is its position counted from zero: DeviceDescription is 0 and Firmware is 2.
 * Inserting or reordering members shifts the numbers of everything after them, which changes
 * stored or transmitted numeric values, while XmlSerializer writes members by name.
 */
using System;

namespace Velledex.InPlant.Common.DataTransferObjects.Types
{
    [Serializable]
    public enum ContentType
    {
        DeviceDescription,
        DeviceDescriptionUpdate,
        Firmware,
        FirmwareUpdate,
        Application,
        ApplicationUpdate,
        Os,
        OsUpdate,
        KBA,
        Manuals,
        License,
        Activation,
        RegistrationFile,
        PcContent,
        PdfFiles,
        ServiceContract,
        Custom,
        Unknown,
        FoundationDockerImage,
        FoundationSystemImage,
        PCApplication,
        PCComponent,
        PCExtension,
        BirtReportPackage,
        EAM,
        AnvaGeneral2,
        SwappableHardware,
        DisplayImage,
        PayloadImage,
        FirmwareBundle,
        PlatformContent,
        DD,
        OS,
        Media,
        Documentation,
        Knowledgebase,
        LicenseFile,
        ActivationFile,
        // The kinds of registered applications and contents the Upgrade Studio data services
        // (075) tell apart.
        Package,
        DigitalDevice,
        Driver,
        Firmware_Module,
        Hardware,
        Function,
        PackageConsolidation,
    }
}
