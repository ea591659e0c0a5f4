using System;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of DORDANOR Status.
    /// </summary>
    public class DordanorStatus
    {
        /// <summary>
        /// Gets or sets code.
        /// </summary>
        public Int32 Code { get; set; }

        /// <summary>
        /// Gets or sets time stamp.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets message.
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// Gets or sets details.
        /// </summary>
        public String Details { get; set; }
    }
}
