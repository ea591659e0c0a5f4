using System;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of DORDANOR Response Header.
    /// </summary>
    public class DordanorResponseHeader
    {
        /// <summary>
        /// Gets or sets Dordanor request id.
        /// </summary>
        public Guid RequestId { get; set; }

        /// <summary>
        /// Gets or  sets DORDANOR response id.
        /// </summary>
        public Guid ResponseId { get; set; }

        /// <summary>
        /// Gets or sets time stamp.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Gets or sets value indicating whether the response is complete or not.
        /// </summary>
        public Boolean IsComplete { get; set; }
    }
}
