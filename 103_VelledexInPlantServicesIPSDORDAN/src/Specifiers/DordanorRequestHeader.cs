using System;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of DORDANOR Reaquest Header.
    /// </summary>
    public class DordanorRequestHeader
    {
        /// <summary>
        /// Gets or sets request id.
        /// </summary>
        public Guid RequestId { get; set; }

        /// <summary>
        /// Gets or sets authentication credentials.
        /// </summary>
        public DordanorAuthenticationCredentials AuthenticationCredentials { get; set; }

        /// <summary>
        /// Gets or sets DORDANOR request type.
        /// </summary>
        public DordanorRequestType RequestType { get; set; }

        /// <summary>
        /// Gets or sets time stamp.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a response is required or not.
        /// </summary>
        public Boolean IsResposeRequired { get; set; }

        /// <summary>
        /// Gets or sets log id.
        /// </summary>
        public String LogId { get; set; }
    }
}
