using System;
using System.Collections.Generic;

namespace Velledex.PlatformComm.Enrollment.Shared
{
    /// <summary>
    ///  Stores custom enrollment data in dictionary like key/value structure
    /// </summary>
    [Serializable]
    public class EnrollmentData
    {
        /// <summary>
        ///     Values of custom enrollment data
        /// </summary>
        public Dictionary<string, string> Values { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public EnrollmentData()
        {
            // Created here so keys can be added at once; the setter can still replace the
            // dictionary, even with null.
            Values = new Dictionary<string, string>();
        }
    }
}
