namespace Velledex.Dragon.Logging
{
    using Velledex.Dragon.Logging.Interfaces;

    /// <summary>
    /// Info events are always sent as non-recoverable messages, since the builder ignores the
    /// recoverable flag for Info.
    /// </summary>
    public class InfoLogger : EventLogger, IInfoLogger
    {
        private static InfoLogger _instance;

        /// <summary>
        /// Creates or returns the current singleton instance.
        /// The singleton is guaranteed to be thread safe.
        /// </summary>
        public static InfoLogger Events
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new InfoLogger();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// The header starts with an empty source until Create sets one.
        /// </summary>
        private InfoLogger()
        {
            LogHeader = new LogRecord(string.Empty, LogCategory.Production, EventCategory.Info, Priority.Normal, string.Empty);
        }

        /// <summary>
        /// This allows the user to change the KeyPath and Source, with the hope that the action doesn't
        /// morph the LogHeader unexpectedly, this method is static.
        /// </summary>
        /// <param name="keypath"></param>
        /// <param name="source"></param>
        public static void Create(string keypath, string source)
        {
            // KeyPath must name a subkey under LocalMachine; an empty value falls back to the
            // default key on the next check.
            Events.KeyPath = keypath;
            // Source goes into the shared LogHeader, so it changes the source of every later Log
            // call on this singleton.
            Events.Source = source;
        }

        /// <summary>
        /// The category, priority and source come from the header, so only the message varies per
        /// call.
        /// </summary>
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
    }
}
