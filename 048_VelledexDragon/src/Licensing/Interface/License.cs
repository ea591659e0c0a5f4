using System;

namespace Velledex.Dragon.Licensing.Interface
{
    /// <summary>
    /// A data class for DL License.  This class should not have any methods.
    /// </summary>
    public class License
    {
        /// <summary>
        /// A key to uniquely identify a license.  This will be a unique GUID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// An id associated with a DRAGON Licensing Activation server
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The license start date.  This is the UTC, where 00:00:00 starts at the TIZ
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// The number of days after the StartDate until the license is expired
        /// </summary>
        public long DurationDays { get; set; }

        /// <summary>
        /// This is to be the same as the AppId in the Activation Server.
        /// </summary>
        public string AppId { get; set; }
    }
}
