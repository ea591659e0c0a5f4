using System.Diagnostics.CodeAnalysis;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Defines the supported exit codes.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    enum ExitCode
    {
        /// <summary>
        /// Successful termination of application.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Invalid arguments provided for application termination.
        /// </summary>
        InvalidArguments = 1,
        /// <summary>
        /// Internal error during application execution.
        /// </summary>
        InternalError = 2,
        /// <summary>
        /// Restart required to complete application execution.
        /// </summary>
        RestartRequired = 3
    }
}
