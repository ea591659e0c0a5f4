/*
 * Appends timestamped, tab-separated lines to TDC.log in a given directory, one line per call to a
 * level method. The writer is opened in the constructor and stays open until Close, and each write
 * is serialized with a lock and flushed.
 */
using System;
using System.IO;
using System.Threading;

namespace TDC.Common
{
    public class LogManager
    {
        /// <summary>
        /// Format for the log path; outdir is inserted before \TDC.log.
        /// </summary>
        private const string LOG_NAME = "{0}\\TDC.log";
        private const string LOG_DATE_TIME = "dMyH";
        /// <summary>
        /// Each entry holds a round-trip ("O") timestamp, the level name, the thread id in brackets
        /// and the message, separated by tabs.
        /// </summary>
        private const string LOG_FORMAT = "{0:O}\t{1}\t[{2}]\t{3}";

        private enum LOG_LEVEL { DEBUG, ERROR, FATAL, INFO, WARNING };

        private StreamWriter m_LogWriter;
        private string m_LogFile;

        public string LogFile
        {
            get
            {
                return m_LogFile;
            }
        }

        /// <summary>
        /// With append set to false an existing log is truncated; AutoFlush pushes each write out
        /// right away.
        /// </summary>
        public LogManager(string outdir, bool append)
        {
            m_LogFile = string.Format(LOG_NAME, outdir);
            m_LogWriter = new StreamWriter(m_LogFile, append);
            m_LogWriter.AutoFlush = true;
        }

        public void Close()
        {
            if (m_LogWriter != null)
            {
                m_LogWriter.Flush();
                m_LogWriter.Close();
            }
        }

        /// <summary>
        /// Deletes the file only once the writer is closed, because a closed StreamWriter reports a
        /// null BaseStream, so Close must be called first.
        /// </summary>
        public void DeleteLog()
        {
            if (m_LogWriter.BaseStream == null)
            {
                File.Delete(m_LogFile);
            }
        }

        private void Write(LOG_LEVEL logLevel, string message)
        {
            // The lock keeps entries from different threads from interleaving.
            lock (this)
            {
                // After Close, writes are skipped instead of throwing.
                if (m_LogWriter != null && m_LogWriter.BaseStream != null)
                {
                    m_LogWriter.Write(string.Format(LOG_FORMAT, DateTime.Now, logLevel, Thread.CurrentThread.ManagedThreadId , message));
                    m_LogWriter.Flush();
                }
            }
        }

        /// <summary>
        /// For an exception, only its Message is written, not the stack trace.
        /// </summary>
        private void WriteLine(LOG_LEVEL logLevel, object message)
        {
            if (message is System.Exception )
            {
                Write(logLevel, ((System.Exception)message).Message +Environment.NewLine);
            }
            else
            {
                Write(logLevel, message.ToString() + Environment.NewLine);
            }
        }

        public void Debug(object message){
        }

        public void Error(object message)
        {
            WriteLine(LOG_LEVEL.ERROR, message);
        }

        public void Fatal(object message)
        {
            WriteLine(LOG_LEVEL.FATAL, message);
        }
        
        public void Info(object message)
        {
            WriteLine(LOG_LEVEL.INFO, message);
        }

        public void Warning(object message)
        {
            WriteLine(LOG_LEVEL.WARNING, message);
        }
    }
}
