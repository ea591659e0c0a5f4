/*
 * Routes ILogger calls to log4net, formatting each message with the invariant culture and skipping
 * the call when that level is disabled. The static constructor runs once per process: it loads
 * log4net's XML configuration and sets the "host" global property to the machine name. The logger
 * is a static field, so each new instance replaces it for every instance.
 */
using System;
using System.Globalization;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using log4net;
using log4net.Config;
using log4net.Util;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class Log4NetLogging : ILogger
    {
        private static ILog log;

        static Log4NetLogging()
        {
            XmlConfigurator.Configure();
            log = LogManager.GetLogger(typeof (Log4NetLogging));
            GlobalContext.Properties["host"] = Environment.MachineName;
        }

        public Log4NetLogging(Type logClass)
        {
            // Overwrites the shared static logger, so all instances log under the class passed to
            // the most recently built one.
            log = LogManager.GetLogger(logClass);
        }

        public void Exception(Exception exception)
        {
            if (log.IsErrorEnabled)
            {
                // A null exception is logged as the text "null"; otherwise the message and stack
                // trace are joined with " : ".
                log.Error(string.Format(CultureInfo.InvariantCulture, "{0}",
                    exception == null ? "null" : exception.Message + " : " + exception.StackTrace));
            }
        }

        public void Error(string message)
        {
            if (log.IsErrorEnabled)
            {
                log.Error(string.Format(CultureInfo.InvariantCulture, "{0}", message));
            }
        }

        public void Warn(string message)
        {
            if (log.IsWarnEnabled)
            {
                log.Warn(string.Format(CultureInfo.InvariantCulture, "{0}", message));
            }
        }

        public void Info(string message)
        {
            if (log.IsInfoEnabled)
            {
                log.Info(string.Format(CultureInfo.InvariantCulture, "{0}", message));
            }
        }
    }
}
