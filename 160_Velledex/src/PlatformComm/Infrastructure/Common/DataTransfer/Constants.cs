using System.Threading;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    /// <summary>
    /// Defines constants used by the MMF-based receiver/sender utility
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The name of the platform buffer
        /// </summary>
        public const string PlatformBufferName = "PLTCOMM_MMF";

        /// <summary>
        /// The size of the platform buffer
        /// </summary>
        public const int PlatformBufferSize = 1*1024*1024; // 1 MB

        /// <summary>
        /// Indicates that the platform buffer has data
        /// </summary>
        public const string PlatformBufferHasDataEventNameFormat = @"\HAS_DATA_EVT_{0}";

        /// <summary>
        /// Indicates that some data is written in the buffer
        /// </summary>
        private const string DataWrittenEventNameFormat = @"\DATA_WRITTEN_EVT_{0}";

        /// <summary>
        /// Indicates that the data item is received
        /// </summary>
        private const string DataReadEventNameFormat = @"\DATA_READ_EVT_{0}";

        /// <summary>
        /// Timeout to wait by the sender for the event of data receiving
        /// </summary>
        public const int EventAwaitingTimeoutMilliseconds = 2000;

        /// <summary>
        /// Each party puts the "Global" or "Local" prefix on a kernel object name, and
        /// Section.UseGlobalNamespace chooses which. Only names with the same prefix refer to the
        /// same event.
        /// </summary>
        public static string PlatformBufferHasDataEventName 
        {
            get { return Section.UseGlobalNamespace ? @"Global" + PlatformBufferHasDataEventNameFormat : @"Local" + PlatformBufferHasDataEventNameFormat; }
        }

        /// <summary>
        /// The result is still a format string, and callers fill {0} with the receiver or section
        /// name. For example, name "abc" gives "Local\DATA_READ_EVT_abc" when the global namespace
        /// is off.
        /// </summary>
        public static string DataReadEventName
        {
            get { return Section.UseGlobalNamespace ? @"Global" + DataReadEventNameFormat : @"Local" + DataReadEventNameFormat; }
        }

        /// <summary>
        /// The sender sets this event and PlatformBuffer polls it. Both sides build the name from
        /// the same section or receiver name.
        /// </summary>
        public static string DataWrittenEventName
        {
            get { return Section.UseGlobalNamespace ? @"Global" + DataWrittenEventNameFormat : @"Local" + DataWrittenEventNameFormat; }
        }
    }
}
