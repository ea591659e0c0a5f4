using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Login failures tracker.
    /// </summary>
    public interface ILoginTracker
    {
        /// <summary>
        /// Latest logged user name.
        /// </summary>
        string LatestUser { get; set; }
        
        /// <summary>
        /// Login result.
        /// </summary>
        bool LoginState { get; set; }
        
        /// <summary>
        /// Latest login time.
        /// </summary>
        DateTime LatestLoginTime { get; set; }

        /// <summary>
        /// Latest logged in security type.
        /// </summary>
        SecurityType LatestSecurityType { get; set; }
        
        /// <summary>
        /// Failed login count, tracked per user name and domain pair, so the same name in two
        /// domains is counted separately.
        /// </summary>
        int GetLoginFailuresCount(string userName, string domain);

        /// <summary>
        /// Stores the failure count for the pair; callers reset it by writing a new value.
        /// </summary>
        void SetLoginFailuresCount(string userName, string domain, int count);

        /// <summary>
        /// Start of the lockout or inactivity period, or null when none has been recorded for the
        /// pair.
        /// </summary>
        DateTime? GetInactivityStartTime(string userName, string domain);

        /// <summary>
        /// Records when inactivity began for the user name and domain pair.
        /// </summary>
        void SetInactivityStartTime(string userName, string domain, DateTime inactivityStartTime);

    }
}
