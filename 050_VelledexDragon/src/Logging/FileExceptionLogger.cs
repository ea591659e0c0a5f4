/*
 * Writes timestamped exception text to a capped text file under the diagnostic logging folder, and
 * EventLogger falls back to it when sending to the queue fails. One lazily created instance serves
 * the process. Every write of a non-empty message first trims the file and then appends one line,
 * all under a single static lock. The two overloads that take an Exception format it into a
 * message and pass it to the string overload, which takes the same lock again; Monitor locks are
 * re-entrant, so this does not deadlock.
 */
namespace Velledex.Dragon.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// This class will log exceptions that occurred during event logging to an Extended Log File (ELM) log.
    /// </summary>
    public class FileExceptionLogger
    {
        /// <summary>
        /// This is its own lock, separate from EventLogger's SyncLock, and it guards both the
        /// singleton creation and every file operation.
        /// </summary>
        private static readonly object SyncLock = new Object();
        private static FileExceptionLogger _instance;

        public static FileExceptionLogger ExceptionLogger
        {
            get
            {
                // Checked once without the lock and again inside it, so two threads racing here
                // create only one instance.
                if (FileExceptionLogger._instance == null)
                {
                    lock (SyncLock)
                    {
                        if (FileExceptionLogger._instance == null)
                        {
                            FileExceptionLogger._instance = new FileExceptionLogger();
                        }
                    }
                }

                return FileExceptionLogger._instance;
            }
        }

        private readonly string _path;
        private readonly string _tempfilepath; 

        private FileExceptionLogger()
        {
            _path = string.Format("{0}{1}", EventLogConstants.LoggingFolderPath, EventLogConstants.ElmExceptionLog);
            _tempfilepath = string.Format("{0}{1}", EventLogConstants.LoggingFolderPath, EventLogConstants.TempElmExceptionLog);
        }

        public void LogToFile(string msg)
        {
            lock (SyncLock)
            {
                // Null or empty messages leave the file untouched, not even trimmed.
                if (!string.IsNullOrEmpty(msg))
                {
                    //Make sure log file doesn't grow beyond 150 lines
                    PurgeExcessLinesFromElmFile();

                    try
                    {
                        using (StreamWriter sw = new StreamWriter(_path, true))
                        {
                            sw.WriteLine("{0} 0x{1:X} {2}", DateTime.Now.ToString(CultureInfo.CurrentCulture), Thread.CurrentThread.ManagedThreadId, msg);
                            sw.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors go only to Trace and are swallowed, so a failing file write never
                        // propagates back out of EventLogger.Log's catch block.
                        Trace.WriteLine(string.Format("LogToFile exception: {0} {1}", ex.Message, ex.StackTrace));
                    }
                }
            }
        }

        private void PurgeExcessLinesFromElmFile()
        {
            if (File.Exists(_path))
            {
                List<string> lines = new List<string>();
                try
                {
                    using (StreamReader sr = new StreamReader(_path))
                    {
                        while (sr.Peek() >= 0)
                        {
                            lines.Add(sr.ReadLine());
                        }
                        sr.Close();
                    }

                    if (lines.Count > 150)
                    {
                        int removalCount = lines.Count - 100;
                        lines.RemoveRange(0, removalCount);
                        // Clears any leftover temp file from an earlier failed trim; File.Delete
                        // does not throw when the file is absent.
                        File.Delete(_tempfilepath);
                        using (StreamWriter sw = new StreamWriter(_tempfilepath))
                        {
                            foreach (var line in lines)
                            {
                                sw.WriteLine(line);
                            }
                            sw.Close();
                        }
                        // File.Move fails when the target exists, so the original is deleted
                        // before the trimmed copy is moved into its place.
                        File.Delete(_path);
                        File.Move(_tempfilepath, _path);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(
                        string.Format(
                            "PurgeExcessLinesFromElmFile exception: {0} {1}",
                            ex.Message,
                            ex.StackTrace));

                    //Make sure files get cleaned up
                    File.Delete(_tempfilepath);
                }
            }
        }

        public void LogToFile(Exception ex)
        {
            lock (SyncLock)
            {
                this.LogToFile(string.Format("Exception Message:{0} STACK:{1}", ex.Message ?? string.Empty, ex.StackTrace ?? string.Empty));
            }
        }

        public void LogToFile(string message, Exception ex)
        {
            lock (SyncLock)
            {
                this.LogToFile(string.Format("Log Message:{0} Exception Message:{1} STACK:{2}", message ?? string.Empty, ex.Message ?? string.Empty, ex.StackTrace ?? string.Empty));
            }
        }
    }
}
