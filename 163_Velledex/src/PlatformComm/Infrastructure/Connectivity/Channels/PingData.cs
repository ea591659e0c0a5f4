/*
 * Holds one NamedChannel's ping state: this platform's "name;type" payload and the allowed delay,
 * both validated and fixed at construction, plus the mutable first-request flag and the last
 * request and response times that the timer callback compares.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    class PingData
    {
        public PingData(string currentPlatformNameAndType, int maxAllowedPingResponseDelaySeconds)
        {
            if (currentPlatformNameAndType == null)
            {
                throw new ArgumentNullException("currentPlatformNameAndType");
            }

            if (maxAllowedPingResponseDelaySeconds < 1)
            {
                throw new ArgumentOutOfRangeException("maxAllowedPingResponseDelaySeconds", "The maximum allowed ping response delay must not be less than 1 second");
            }

            this.MaxAllowedPingResponseDelaySeconds = maxAllowedPingResponseDelaySeconds;
            this.CurrentPlatformNameAndType = currentPlatformNameAndType;
        }

        public string CurrentPlatformNameAndType { get; private set; }

        public int MaxAllowedPingResponseDelaySeconds { get; private set; }

        public bool FirstPingRequestSent { get; set; }

        public DateTime LastPingRequest { get; set; }

        /// <summary>
        /// Updated on every ping frame received, whether request or response; a value earlier than
        /// LastPingRequest marks a missed answer.
        /// </summary>
        public DateTime LastPingResponse { get; set; }
    }
}
