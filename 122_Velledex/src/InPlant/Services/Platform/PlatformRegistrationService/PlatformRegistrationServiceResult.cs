using Velledex.InPlant.Common.DataTransferObjects;

namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService
{
    /// <summary>
    /// Outcome of a registration attempt, carrying either the file on success or the exception
    /// message and type on failure. IsSuccessful tells which of these is meaningful.
    /// </summary>
    public class PlatformRegistrationServiceResult
    {
        /// <summary>
        /// Platform registration file.
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }

        /// <summary>
        /// Exception message.
        /// </summary>
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Exception type.
        /// </summary>
        public string ExceptionType { get; set; }

        /// <summary>
        /// Only when IsSuccessful = true, RegistrationFile is not null value.
        /// </summary>
        public bool IsSuccessful { get; set; }
    }
}
