using System;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Enrollment.Shared
{
    /// <summary>
    ///  Platform data enrollment record
    /// </summary>
    [Serializable]
    public class EnrollmentRecord
    {
        /// <summary>
        ///     Platform Identificator (GUID)
        /// </summary>
        public PlatformId PlatformId { get; set; }

        /// <summary>
        ///     Platform's state
        /// </summary>
        public EnrollmentState State { get; set; }

        /// <summary>
        ///     Modification date and time
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        ///     Common data
        /// </summary>
        public EnrollmentData Data { get; set; }
    }
}
