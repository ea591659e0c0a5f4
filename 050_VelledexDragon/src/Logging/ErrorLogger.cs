namespace Velledex.Dragon.Logging
{
    using System;
    using System.Text;
    using Velledex.Dragon.Logging.Interfaces;

    /// <summary>
    /// Error events default to production logging at normal priority and are sent as
    /// non-recoverable messages.
    /// </summary>
    public class ErrorLogger : EventLogger, IErrorLogger
    {
        private static ErrorLogger _instance;

        /// <summary>
        /// Creates or returns the current singleton instance.
        /// The singleton is guaranteed to be thread safe.
        /// </summary>
        public static ErrorLogger Events
        {
            get
            {
                if (_instance == null)
                {
                    // The lock is the SyncLock shared with every EventLogger, so InfoLogger
                    // creation and all Log calls wait on the same object.
                    lock (SyncLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ErrorLogger();
                        }
                    }
                }

                return _instance;
            }
        }

        private ErrorLogger()
        {
            LogHeader = new LogRecord(string.Empty, LogCategory.Production, EventCategory.Error, Priority.Normal, string.Empty);
        }

        /// <summary>
        /// This allows the user to change the source, with the hope that the action doesn't morph
        /// the LogHeader unexpectedly, this method is static.
        /// </summary>
        /// <param name="keypath"></param>
        /// <param name="source"></param>
        public static void Create(string keypath, string source)
        {
            // Setting KeyPath changes which registry key the category switches are read from on
            // the next Log call.
            Events.KeyPath = keypath;
            // Source is written into the shared LogHeader, so it changes the source of every later
            // Log call on this singleton.
            Events.Source = source;
        }

        public void Log(string message)
        {
            Log(
                LogHeader.Source,
                LogHeader.LogCategory,
                LogHeader.EventCategory,
                LogHeader.Priority,
                message,
                false);
        }

        public void Log(Exception ex)
        {
            // A null exception is ignored and nothing is logged.
            if (ex == null)
                return;

            StringBuilder msg = new StringBuilder(ex.Message);

            // Only one level of inner exception is added; deeper ones are dropped.
            if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                msg.Append(string.Format(" *** INNER MESSAGE *** {0}", ex.InnerException.Message));

            if (!string.IsNullOrEmpty(ex.StackTrace))
                msg.Append(string.Format(" *** STACK TRACE *** {0}", ex.StackTrace));

            Log(msg.ToString());
        }
    }
}
