using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of DORDANOR Response.
    /// </summary>
    public class DordanorResponse
    {
        /// <summary>
        /// Gets or sets DORDANOR response header.
        /// </summary>
        public DordanorResponseHeader Header { get; set; }

        /// <summary>
        /// Gets or sets status.
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// Gets or sets DORDANOR response payload.
        /// </summary>
        public IDordanorResponsePayload Payload { get; set; }
    }
}
