using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.Dragon.Utility.Log
{
    /// <summary>
    /// Enumerates the supported levels
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    enum Level
    {
        /// <summary>
        /// Trace logging level
        /// </summary>
        Trace,

        /// <summary>
        /// Debug logging level
        /// </summary>
        Debug,

        /// <summary>
        /// Info logging level
        /// </summary>
        Info,

        /// <summary>
        /// Warn logging level
        /// </summary>
        Warn,

        /// <summary>
        /// Error logging level
        /// </summary>
        Error,

        /// <summary>
        /// Fatal logging level
        /// </summary>
        Fatal
    }

    /// <summary>
    /// An abstract logging interface.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods")]
    public interface ILog
    {
        /// <summary>
        /// Trace debug message.
        /// </summary>
        /// <param name="format">The debug message format.</param>
        /// <param name="args">The debug message format arguments.</param>
        void Trace(string format, params Object[] args);

        /// <summary>
        /// Diagnostic debug message.
        /// </summary>
        /// <param name="format">The debug message format.</param>
        /// <param name="args">The debug message format arguments.</param>
        void Debug(string format, params Object[] args);

        /// <summary>
        /// Status information, not warrant operator intervention.
        /// </summary>
        /// <param name="format">The debug message format.</param>
        /// <param name="args">The debug message format arguments.</param>
        void Info(string format, params Object[] args);

        /// <summary>
        /// An undesirable result has occured, but the application continues.
        /// </summary>
        /// <param name="format">The debug message format.</param>
        /// <param name="args">The debug message format arguments.</param>
        void Warn(string format, params Object[] args);

        /// <summary>
        /// Standard error marker, if encountered notify an operator.
        /// </summary>
        /// <param name="format">The debug message format.</param>
        /// <param name="args">The debug message format arguments.</param>
        void Error(string format, params Object[] args);

        /// <summary>
        /// Application is in unrecoverable state, notify the operator and stop the application.
        /// </summary>
        /// <param name="format">The debug message format.</param>
        /// <param name="args">The debug message format arguments.</param>
        void Fatal(string format, params Object[] args);
    }
}
