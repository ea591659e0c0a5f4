using System;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of DORDANOR Request Progress.
    /// </summary>
    public class DordanorRequestProgress
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DordanorRequestProgress" /> class.
        /// </summary>
        /// <param name="requestId">
        /// The request id.
        /// </param>
        /// <param name="percentCompletedValue">
        /// The percent completed value.
        /// </param>
        /// <param name="requestState">
        /// The request state.
        /// </param>
        public DordanorRequestProgress(String requestId, Double percentCompletedValue, DordanorRequestState requestState)
        {
            // RequestId is a string here, while the request and response headers carry a Guid, so
            // callers have to convert between the two.
            RequestId = requestId;
            // The value is stored unchecked; nothing here limits it to the range 0 to 100.
            PercentCompletedValue = percentCompletedValue;
            // ResponseId is not set by this constructor and stays null until assigned.
            DordanorRequestState = requestState;
        }

        /// <summary>
        /// Gets or sets request id.
        /// </summary>
        public String RequestId { get; set; }

        /// <summary>
        /// Gets or sets response id.
        /// </summary>
        public String ResponseId { get; set; }

        /// <summary>
        /// Gets or set the percent completed value.
        /// </summary>
        public Double PercentCompletedValue { get; set; }

        /// <summary>
        /// Gets or sets DORDANOR request state.
        /// </summary>
        public DordanorRequestState DordanorRequestState { get; set; }
    }
}
