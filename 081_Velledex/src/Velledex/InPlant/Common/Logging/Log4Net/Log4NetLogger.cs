/*
 * Adapts log4net to the ILogger interface by turning a LogEntry's TraceEventType severity into the
 * matching log4net level. Each public method reads entry.Severity and passes it to a private
 * overload that switches over five severities: Information, Error, Verbose (mapped to Debug),
 * Warning and Critical (mapped to Fatal). Any other severity throws ArgumentException, and only
 * ShouldLog catches it, falling back to the Information check. Both constructors configure log4net
 * from the application's XML configuration and set a global host property before the logger is
 * used.
 */
using System;
using System.Diagnostics;
using Velledex.InPlant.Common.Logging.Interfaces;
using log4net;
using log4net.Config;

namespace Velledex.InPlant.Common.Logging.Log4Net
{
    public class Log4NetLogger : ILogger
    {
        #region Private Members

        /// <summary>
        /// Per-instance log4net logger, named after the type given to the constructor or after this
        /// class by default.
        /// </summary>
        private readonly ILog _logger;
        /// <summary>
        /// Severity used when ShouldLog meets an unmapped value; static, so every instance shares
        /// it.
        /// </summary>
        private static TraceEventType _defaultShouldLog = TraceEventType.Information;

        #endregion

        #region Public Methods

        public Log4NetLogger()
        {
            // Loads log4net settings from the application configuration file; it runs on every
            // construction, so each new logger reapplies the configuration.
            XmlConfigurator.Configure();
            _logger = log4net.LogManager.GetLogger(typeof(Log4NetLogger));
            // Process-wide property that layouts can print through the host key; every instance
            // writes the same machine name here.
            log4net.GlobalContext.Properties["host"] = System.Environment.MachineName;
        }

        /// <summary>
        /// Naming the logger after logClass lets log4net's per-logger level settings apply to that
        /// type.
        /// </summary>
        public Log4NetLogger(Type logClass)
        {
            XmlConfigurator.Configure();
            _logger = log4net.LogManager.GetLogger(logClass);
            log4net.GlobalContext.Properties["host"] = System.Environment.MachineName;
        }

        /// <summary>
        /// Example: a Start severity has no case, the private overload throws, and the result
        /// becomes whether Info is enabled.
        /// </summary>
        public bool ShouldLog(LogEntry entry)
        {
            try
            {
                return ShouldLog(entry.Severity);
            }
            catch (ArgumentException)
            {
                // Apply the default logging policy if we don't understand the severity
                return ShouldLog(_defaultShouldLog);
            }
        }

        private bool ShouldLog(TraceEventType severity)
        {
            switch (severity)
            {
                case TraceEventType.Information:
                    return _logger.IsInfoEnabled;
                case TraceEventType.Error:
                    return _logger.IsErrorEnabled;
                case TraceEventType.Verbose:
                    return _logger.IsDebugEnabled;
                case TraceEventType.Warning:
                    return _logger.IsWarnEnabled;
                case TraceEventType.Critical:
                    return _logger.IsFatalEnabled;
                default:
                    // Thrown for values such as Start, Stop or Transfer; the public ShouldLog
                    // turns this into the default check.
                    throw new ArgumentException(string.Format("Unknown mapping to logger level {0}", severity), "severity");
            }
        }

        /// <summary>
        /// Unlike ShouldLog, an unmapped severity is not caught here, so the ArgumentException
        /// reaches the caller.
        /// </summary>
        public void Log(LogEntry entry)
        {
            Log(entry.Severity, entry);
        }

        private void Log(TraceEventType severity, LogEntry entry)
        {
            switch (severity)
            {
                case TraceEventType.Information:
                    // Only entry.Message is written; no other field of the entry is passed to
                    // log4net.
                    _logger.Info(entry.Message);
                    break;
                case TraceEventType.Error:
                    _logger.Error(entry.Message);
                    break;
                case TraceEventType.Verbose:
                    _logger.Debug(entry.Message);
                    break;
                case TraceEventType.Warning:
                    _logger.Warn(entry.Message);
                    break;
                case TraceEventType.Critical:
                    _logger.Fatal(entry.Message);
                    break;
                default:
                    throw new ArgumentException(string.Format("Unknown mapping to logger level {0}", severity), "severity");
            }
        }

        /// <summary>
        /// The entry supplies only the severity; the text comes from format and args, and
        /// entry.Message is ignored.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args)
        {
            LogFormat(entry.Severity, format, args);
        }

        private void LogFormat(TraceEventType severity, string format, params object[] args)
        {
            switch (severity)
            {
                case TraceEventType.Information:
                    _logger.InfoFormat(format, args);
                    break;
                case TraceEventType.Error:
                    _logger.ErrorFormat(format, args);
                    break;
                case TraceEventType.Verbose:
                    // Verbose maps to log4net's Debug level, matching the IsDebugEnabled check in
                    // ShouldLog.
                    _logger.DebugFormat(format, args);
                    break;
                case TraceEventType.Warning:
                    _logger.WarnFormat(format, args);
                    break;
                case TraceEventType.Critical:
                    _logger.FatalFormat(format, args);
                    break;
                default:
                    throw new ArgumentException(string.Format("Unknown mapping to logger level {0}", severity), "severity");
            }
        }

        #endregion
    }
}
