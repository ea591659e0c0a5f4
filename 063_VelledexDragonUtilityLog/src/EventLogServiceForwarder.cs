/*
 * Routes each log entry either to the platform's event loggers or to the queued log file, chosen
 * by the operating system at run time. Log calls writers through ILogStorageWriter, and because
 * this class lists that interface again, those calls reach its hiding Write rather than the base
 * one. On Windows CE the entry goes to LogToDragon; elsewhere it is enqueued for the base file
 * writer.
 */
using System;
using Velledex.Dragon.Logging;
using LogCategory = Velledex.Dragon.Logging.Interfaces.LogCategory;
using EventCategory = Velledex.Dragon.Logging.Interfaces.EventCategory;

namespace Velledex.Dragon.Utility.Log
{
    class EventLogServiceForwarder : LogStorageFileAsync, ILogStorageWriter
    {
        internal EventLogServiceForwarder(string fileName) : base(fileName)
        { }

        /// <summary>
        /// Calls made through a LogStorageFileAsync reference still reach the base Write and skip
        /// this platform check.
        /// </summary>
        public new void Write(LogEntry entry)
        {
            if (Environment.OSVersion.Platform == System.PlatformID.WinCE)
                LogToDragon(entry);
            else
                base.Write(entry);
        }

        private void LogToDragon(LogEntry entry)
        {
            try
            {
                // Trace and Debug entries never reach the event loggers, so GetEventCategory only
                // sees Info and above from here.
                if (entry.Level == Level.Trace || entry.Level == Level.Debug)
                    System.Diagnostics.Trace.WriteLine(entry);
                else
                {
                    var category = GetEventCategory(entry.Level);

                    // Error entries go to the error logger, while Warning and Information share
                    // the info logger, with the category passed along.
                    switch (category)
                    {
                        case EventCategory.Error:
                            Velledex.Dragon.Logging.ErrorLogger.Events.Log(
                                Velledex.Dragon.Logging.ErrorLogger.Events.Source,
                                LogCategory.Standard, category,
                                Velledex.Dragon.Logging.Interfaces.Priority.Medium, entry.ToString(), true);
                            break;
                        case EventCategory.Warning:
                        case EventCategory.Information:
                            Velledex.Dragon.Logging.InfoLogger.Events.Log(
                                Velledex.Dragon.Logging.InfoLogger.Events.Source,
                                LogCategory.Standard, category, 
                                Velledex.Dragon.Logging.Interfaces.Priority.Medium, entry.ToString(), true);
                            break;
                    }
                }
            }
            catch (System.Exception)
            {
                // suppress exceptions here, to avoid looping if the logger is unable to write the events
            }
        }

        private EventCategory GetEventCategory(Level level)
        {
            switch (level)
            {
                case Level.Info:
                    return EventCategory.Information;
                case Level.Warn:
                    return EventCategory.Warning;
                case Level.Error:
                case Level.Fatal:
                    return EventCategory.Error;
                default:
                    // Unlisted levels fall back to Warning. Trace and Debug would also land here,
                    // but they are filtered out before this is called.
                    return EventCategory.Warning;
                    
            }
        }
    }
}
