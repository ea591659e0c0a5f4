/*
 * Writes filtered log entries to any mix of the console, a trace file beside the calling assembly,
 * and the InfoLogger event log. ShouldLog is the single gate: a master switch first, then a rule
 * list where any match admits the entry, then a per-severity table as the fallback. Log and
 * LogFormat both pass through that gate and swallow every exception, so a logging failure never
 * reaches the caller. One lock guards the switch, rules and table, and a second lock serialises
 * writes to the file.
 */
using Velledex.Dragon.Logging;
using Velledex.Dragon.Logging.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    
    public class SimpleLogger : ILogger
    {
        /// <summary>
        /// Held only around file writes, so formatting and console output do not wait on it.
        /// </summary>
        private readonly object _locker = new object();
        private readonly object _shouldloglocker = new object();
        private bool _bShouldLog;
        private readonly bool _bLogToFile;
        private readonly bool _bLogToConsole;

        private readonly StreamWriter _log;

        /// <summary>
        /// Fallback allow or deny per severity, consulted only when no rule admits an entry.
        /// </summary>
        private readonly Dictionary<TraceEventType, bool> _loggingOptionsBySeverity = new Dictionary<TraceEventType, bool>();

        private readonly List<ILoggingRule> _loggingRules = new List<ILoggingRule>();

        private readonly IFormatter _formatter;

        private readonly bool _bLogToDragon;


        public SimpleLogger(bool bShouldLog, bool bLogToFile, bool bLogToConsole, IFormatter formatter,bool bLogToDragon = false)
        {
            _bLogToDragon = bLogToDragon;
            // All ten TraceEventType values are seeded; Information and Verbose start off and
            // every other severity starts on.
            _loggingOptionsBySeverity.Add(TraceEventType.Critical, true);
            _loggingOptionsBySeverity.Add(TraceEventType.Error, true);
            _loggingOptionsBySeverity.Add(TraceEventType.Information, false);
            _loggingOptionsBySeverity.Add(TraceEventType.Resume, true);
            _loggingOptionsBySeverity.Add(TraceEventType.Start, true);
            _loggingOptionsBySeverity.Add(TraceEventType.Stop, true);
            _loggingOptionsBySeverity.Add(TraceEventType.Suspend, true);
            _loggingOptionsBySeverity.Add(TraceEventType.Transfer, true);
            _loggingOptionsBySeverity.Add(TraceEventType.Verbose, false);
            _loggingOptionsBySeverity.Add(TraceEventType.Warning, true);

            _bShouldLog = bShouldLog;
            _bLogToFile = bLogToFile;
            _bLogToConsole = bLogToConsole;
            _formatter = formatter;

            if (_bLogToFile)
            {
                // The calling assembly's code base decides which directory receives the log file.
                var currentAssembly = Assembly.GetCallingAssembly().GetName().CodeBase;
                // A code base given as a file URI is turned into a local path first.
                if (currentAssembly.StartsWith("file:")) currentAssembly = new Uri(currentAssembly).LocalPath;

                var dirName = Path.GetDirectoryName(currentAssembly);

                var dirInfo = new DirectoryInfo(dirName);

                // Every existing .log file in that directory is removed first; a file that cannot
                // be deleted, e.g. because it is locked, is skipped silently.
                var logFiles = dirInfo.GetFiles("*.log");

                foreach (var f in logFiles)
                {
                    try { f.Delete(); }
                    catch { }
                }

                // The name uses the local hour, minute and second without zero padding, e.g.
                // 9:05:07 gives trace957.log.
                var fName = dirName + @"\trace" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + ".log";

                FileStream fs = null;

                try
                {
                    fs = File.Open(fName, FileMode.Create, FileAccess.Write, FileShare.Read);
                }
                catch { }

                // If the file could not be created, file output is turned off for this instance
                // instead of failing the constructor.
                if (fs != null)
                {
                    // The probe stream only proves the file can be created; it is closed before
                    // the appending writer opens the same path.
                    fs.Close();
                    _log = File.AppendText(fName);
                    // AutoFlush pushes each Write straight to the file instead of leaving entries
                    // in the writer's buffer.
                    _log.AutoFlush = true;

                    _log.Write("======================Start of Log======================{0}", Environment.NewLine);
                }
                else
                    _bLogToFile = false;
            }
        }

        public void ClearLoggingRules()
        {
            lock (_shouldloglocker)
            {
                _loggingRules.Clear();
            }
        }

        /// <summary>
        /// Replaces the whole rule list; the nested calls take the same lock again, which a thread
        /// may do, so ShouldLog never sees a half-built list.
        /// </summary>
        public void AllowLogging(IEnumerable<ILoggingRule> loggingRules)
        {
            lock (_shouldloglocker)
            {
                ClearLoggingRules();

                foreach (var rule in loggingRules)
                {
                    AllowLogging(rule);
                }
            }
        }

        public void AllowLogging(ILoggingRule loggingrule)
        {
            lock (_shouldloglocker)
            {
                _loggingRules.Add(loggingrule);
            }
        }

        public void AllowLogging(bool bAllowLogging, TraceEventType type)
        {
            lock (_shouldloglocker)
            {
                // The indexer adds a severity missing from the table or overwrites its existing
                // setting.
                _loggingOptionsBySeverity[type] = bAllowLogging;
            }
        }

        public void AllowLogging(bool bAllowLogging)
        {
            lock (_shouldloglocker)
            {
                _bShouldLog = bAllowLogging;
            }
        }

        public bool ShouldLog(LogEntry entry)
        {
            lock (_shouldloglocker)
            {
                // The master switch overrides everything, including rules.
                if (!_bShouldLog) return false;

                // Rules can only widen what is logged: any match admits the entry even when its
                // severity is off, and no rule can block one the table allows.
                foreach (var rule in _loggingRules)
                {
                    if (rule.ShouldAllow(entry))
                        return true;
                }

                // A severity outside the seeded values would throw here, and the catch in Log
                // would drop that entry.
                return _loggingOptionsBySeverity[entry.Severity];
            }
        }

        public void Log(LogEntry entry)
        {
            try
            {
                if (ShouldLog(entry))
                {
                    // The source passed on is whichever assembly called Log; when the call comes
                    // through LogFormat, that is this class's own assembly.
                    if(_bLogToDragon)
                        LogToDragon(entry, Assembly.GetCallingAssembly().GetName().Name);

                    if (_bLogToConsole || _bLogToFile)
                    {
                        // The text is built once and shared by the console and the file.
                        var s = GetPrintableLog(entry);

                        if(_bLogToConsole)
                            Console.WriteLine(s);

                        if (_bLogToFile)
                        {
                            // The lock keeps entries from concurrent callers from interleaving in
                            // the stream.
                            lock (_locker)
                            {
                                _log.Write(s);
                            }
                        }
                    }
                }
            }
            catch { }
        }

        private void LogToDragon(LogEntry entry, string source)
        {
            try
            {
                // Failures are reported through Trace rather than thrown, so console and file
                // output still run for this entry.
                InfoLogger.Events.Log(source, LogCategory.Data, GetEventCategory(entry.Severity), GetPriority(entry.Priority), GetPrintableLog(entry), true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Exception calling Dragon Logger: {0}", ex.Message));
            }
        }

        private Priority GetPriority(int p)
        {
            Priority ret;
            // Below 1 maps to Low, exactly 1 to Normal, and anything above to High; e.g. 0 gives
            // Low and 5 gives High.
            if (p < 1)
                ret = Priority.Low;
            else if (p == 1)
                ret = Priority.Normal;
            else
                ret = Priority.High;

            return ret;
        }

        private EventCategory GetEventCategory(TraceEventType severity)
        {
            EventCategory ret;
            // Critical and Error map to Error, Warning to Warning, and every other severity,
            // including Start and Stop, to Statistic.
            switch (severity)
            {
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    ret= EventCategory.Error;
                    break;
                case TraceEventType.Information:
                case TraceEventType.Verbose:
                    ret= EventCategory.Statistic;
                    break;
                case TraceEventType.Warning:
                    ret = EventCategory.Warning;
                    break;
                default:
                    ret= EventCategory.Statistic;
                    break;
            }

            return ret;
         }

        private string GetPrintableLog(LogEntry entry)
        {
            var sb = new StringBuilder();
            // The header holds a UTC timestamp, comma-joined categories, event id, severity and
            // priority, and the message follows on the next line.
            sb.AppendLine($"{DateTime.UtcNow} Categories : [{ GetPrintableCategories(entry.Categories.ToList())}], EventId [{ entry.EventId}], Severity [{ entry.Severity}], Priority [{ entry.Priority}]{System.Environment.NewLine}{ entry.Message}");

            // The extended-properties block is added only when at least one property exists.
            if (entry.ExtendedProperties.Any())
            {
                sb.AppendLine("Extended Properties");
                sb.AppendLine(GetPrintableExtendedProperties(entry.ExtendedProperties.ToList()));
            }
            return sb.ToString();
        }

        private string GetPrintableExtendedProperties(IEnumerable<KeyValuePair<string, object>> extendedProperties)
        {
            var sb = new StringBuilder();

            foreach (var prop in extendedProperties)
            {
                sb.AppendLine($"[{prop.Key}]");
                // Each value is formatted at indent level 1 inside braces on separate lines, e.g.
                // key Count with 3 gives "[Count]", "{", "3", "}".
                sb.AppendLine($"{{{Environment.NewLine}{_formatter.Format(prop.Value, 1)}{Environment.NewLine}}}");
            }

            return sb.ToString();
        }

        private string GetPrintableCategories(IList<string> categories)
        {
            var sb = new StringBuilder();

            // An empty list gives an empty string; otherwise, e.g., A and B give "A, B".
            if (categories.Count > 0)
            {
                sb.Append(categories[0]);

                for (var i=1;i<categories.Count;i++)
                {
                    sb.Append(", "+categories[i]);
                }
            }

            return sb.ToString();
        }


        public void LogFormat(LogEntry entry, string format, params object[] args)
        {
            try
            {
                // The gate is checked before String.Format, so rejected entries cost no
                // formatting; Log checks it again.
                if (ShouldLog(entry))
                {
                    // The formatted text overwrites the Message of the entry the caller passed in.
                    entry.Message=String.Format(format, args);
                    Log(entry);
                }
            }
            catch { }
        }
    }
}
