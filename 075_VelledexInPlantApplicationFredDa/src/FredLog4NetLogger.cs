/*
 * Adapts the application's logging interface to a Log4Net-backed common logger. Each call becomes
 * one log entry with a fixed severity: Error for errors and exceptions, Warning for warnings and
 * Information for info. The logger is held in a static field, so every instance writes through
 * whichever logger was created last.
 */
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;

using System;
using System.Diagnostics;
using System.Globalization;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class FredLog4NetLogger : ILogger
    {
        private static Velledex.InPlant.Common.Logging.Interfaces.ILogger _logger;

        static FredLog4NetLogger()
        {
            _logger = new Velledex.InPlant.Common.Logging.Log4Net.Log4NetLogger();
        }

        public FredLog4NetLogger(Type logClass)
        {
            // Each constructor call replaces the shared static logger, so the class passed most
            // recently decides the source for every instance's output.
            _logger = new Velledex.InPlant.Common.Logging.Log4Net.Log4NetLogger(logClass);
        }

        public void Exception(Exception exception)
        {
            // A null exception is logged as the literal text "null"; otherwise the message and
            // stack trace are joined by " : ".
            _logger.Log(new Velledex.InPlant.Common.Logging.Interfaces.LogEntry(string.Format(CultureInfo.InvariantCulture, "{0}", exception == null ? "null" : exception.Message + " : " + exception.StackTrace), TraceEventType.Error));
        }

        public void Error(string message)
        {
            _logger.Log(new Velledex.InPlant.Common.Logging.Interfaces.LogEntry(string.Format(CultureInfo.InvariantCulture, "{0}", message), TraceEventType.Error));
        }

        public void Warn(string message)
        {
            _logger.Log(new Velledex.InPlant.Common.Logging.Interfaces.LogEntry(string.Format(CultureInfo.InvariantCulture, "{0}", message), TraceEventType.Warning));
        }

        public void Info(string message)
        {
            _logger.Log(new Velledex.InPlant.Common.Logging.Interfaces.LogEntry(string.Format(CultureInfo.InvariantCulture, "{0}", message), TraceEventType.Information));
        }
    }
}
