using System;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    /// <summary>
    /// This class is global and contains common Type names that can be used to log messages
    /// as Categories.
    /// </summary>
    public class LoggerCategories
    {
        /// <summary>
        /// Represents log entries going to the General category
        /// </summary>
        public const string General = "General";

        /// <summary>
        /// Represents log entries going to the BuiltinSupport category
        /// </summary>
        public const string BuiltinSupport = "BuiltinSupport";

        /// <summary>
        /// Represents log entries going to the SubscriptionManager category
        /// </summary>
        public const string SubscriptionManager = "SubscriptionManager";

        /// <summary>
        /// Represents log entries going to the WorkspaceStorage category
        /// </summary>
        public const string WorkspaceStorage = "WorkspaceStorage";
    }
}
