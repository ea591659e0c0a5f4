/*
 * Collects the queue path, file locations and formats that the logging classes share. EventLogger
 * opens or creates the queue at QueueName, FileExceptionLogger joins the folder path with the file
 * names, and LogRecord stamps its time with DateTimeFormat.
 */
namespace Velledex.Dragon.Logging
{
    public static class EventLogConstants
    {
        public static readonly string QueueName = @".\Private$\DragonEventLoggingQueue";

        public static readonly string LoggingFolderPath = @"NANDData\velledex.dragon.runtime\DiagnosticLogging";
        /// <summary>
        /// Each file name begins with a backslash because it is appended to LoggingFolderPath by
        /// plain string concatenation.
        /// </summary>
        public static readonly string LogFileName = @"\TrexEventLog.txt";
        public static readonly string ArchiveLogFileName = @"\TrexEventLog.001";
        public static readonly string ElmExceptionLog = @"\ElmExceptionLog.txt";
        public static readonly string TempElmExceptionLog = @"\TempElmExceptionLog.txt";

        public static readonly long DefaultMaxLogFileSizeKb = 1000L; // 1MB

        public static readonly string MessageFormatterType = @"System.String,mscorlib";
        public static readonly string DateTimeFormat = "yyyy-MM-dd HH':'mm':'ss";

        public static readonly string Diagnostics = "Diagnostics";
        public static readonly string Event = "Event";
        public static readonly string LoggingModes = "Modes";
    }
}
