using System;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Enrollment.Shared
{
    /// <summary>
    ///  Enrollment transport data which defines platform identification
    ///  data that will be shared within the platforms
    /// </summary>
    [Serializable]
    public class EnrollmentRequestData
    {        
        /// <summary>
        /// Constructor
        /// </summary>
        public EnrollmentRequestData()
        {
            // Both values are taken when the object is built, so they describe the constructing
            // platform; the setters can overwrite them.
            CreationTime = SystemTimeProvider.GetSystemTime();
            TimeZone = SystemTimeProvider.GetCurrentTimeZoneName();

            // A missing name is only logged with the daylight and standard names, and TimeZone
            // stays null.
            if (TimeZone == null)
            {
                var tz = System.TimeZone.CurrentTimeZone;
                LogManager.Logger.Warn("EnrollmentRequestData. Unable to determine the name of current time zone. Dlt: {0}, Std: {1}", tz.DaylightName, tz.StandardName);
            }
        }

        /// <summary>
        /// Gets or sets the creation time of this request
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Time Zone of the platform
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// Gets or sets the result of this request
        /// </summary>
        public EnrollmentState Result { get; set; }

        /// <summary>
        ///     List of enrollment records
        /// </summary>
        public EnrollmentRecord[] EnrollmentRecords { get; set; }
    }
}
