using System;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /*
        \brief   Provides an interface IDordanorLogger
        \details This interface provides the base interface for any Logger that 
                 intends to be invoked by the Soliton DORDANOR. This interface 
                 provides operations for Log, LogDebug, LogInfo, LogWarning, LogError and LogException.
        \endlink
    */
    /// <summary>
    /// Provides an interface to enable logging.
    /// </summary>
    public interface IDordanorLogger
    {
        /// <summary>
        /// Provides a wrapper for logging the exception.
        /// </summary>
        void LogException(String id, Exception exception);

        /// <summary>
        /// Provides a wrapper for logging the error.
        /// </summary>
        void LogError(String id, String message);

        /// <summary>
        /// Provides a wrapper for logging the warning.
        /// </summary>
        void LogWarning(String id, String message);

        /// <summary>
        /// Provides a wrapper for logging the information.
        /// </summary>
        void LogInfo(String id, String message);

        /// <summary>
        /// Provides a wrapper for logging the debug info.
        /// </summary>
        void LogDebug(String id, String message);

        /// <summary>
        /// Provides a wrapper for the message.
        /// </summary>
        void Log(String message);
    }
}
