/*
 * Service operations: install, content and install-base queries, license validation, registration
 * flag get and set, and transfer.
 */
using System;
namespace CommonLibraries.Types
{
    [Serializable()]
    public enum ServiceTasks
    {
        DoInstall,
        GetContents,
        ValidateLicenseKey,
        GetCustomerRegistrationFlag,
        SetCustomerRegistrationFlag,
        TransferContentsToPlatform,
        GetPlatformInstallBase
    }
}
