/*
 * Common addressing and delivery settings for a request: identity, topic, target endpoint,
 * optional response endpoint, delivery options and the OS family. The validating constructor makes
 * a fresh request id each time. The copy constructor carries another specifier's identity and
 * settings over. The parameterless one leaves everything unset except PlatformType. Except in the
 * parameterless constructor, PlatformType reflects the OS of the process that constructs the
 * object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class RequestSpecifierBase : SpecifierBase
    {
        #region Constructors

        public RequestSpecifierBase(Topic<string> topic, EndPoint requestEndPoint, UserContext userContext, RequestDeliveryConnectionType connectionType, int deliveryTimeout, RequestDeliveryType deliveryType, RequestDeliveryVerificationType verificationType)
            : base(userContext)
        {
            // userContext is checked by SpecifierBase, which runs before these checks.
            if (topic == null)
            {
                throw new ArgumentNullException("topic");
            }

            if (requestEndPoint == null)
            {
                throw new ArgumentNullException("requestEndPoint");
            }

            // Zero passes: 0 and 30000 are stored as given, while -1 throws
            // ArgumentOutOfRangeException.
            if (deliveryTimeout < 0)
            {
                throw new ArgumentOutOfRangeException("deliveryTimeout", "The timeout cannot be negative");
            }

            // The "B" format puts the 32 hex digits and hyphens inside braces. Two specifiers
            // built with identical arguments still get different Ids.
            Id = new RequestId(Guid.NewGuid().ToString("B"));

            Topic = topic;
            RequestEndPoint = requestEndPoint;
            ConnectionType = connectionType;
            DeliveryTimeout = deliveryTimeout;
            DeliveryType = deliveryType;
            VerificationType = verificationType;

            // Windows CE yields WindowsCe; every other OS, non-Windows ones included, yields
            // WindowsNt.
            PlatformType = Environment.OSVersion.Platform == PlatformID.WinCE ? PlatformType.WindowsCe : PlatformType.WindowsNt;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public RequestSpecifierBase()
        {
            PlatformType = PlatformType.Unknown;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public RequestSpecifierBase(RequestSpecifierBase requestSpecifier)
            : base(requestSpecifier != null ? requestSpecifier.UserContext : null)
        {
            if (requestSpecifier != null)
            {
                // These are reference copies, so the new object shares the same RequestId, Topic
                // and EndPoint instances with the source; changing one's Id also changes the
                // other's.
                Id = requestSpecifier.Id;
                Topic = requestSpecifier.Topic;
                RequestEndPoint = requestSpecifier.RequestEndPoint;
                ResponseEndPoint = requestSpecifier.ResponseEndPoint;
                ConnectionType = requestSpecifier.ConnectionType;
                DeliveryTimeout = requestSpecifier.DeliveryTimeout;
                DeliveryType = requestSpecifier.DeliveryType;
                VerificationType = requestSpecifier.VerificationType;
            }

            // The source's PlatformType is not copied; this line sets the local OS family instead.
            PlatformType = Environment.OSVersion.Platform == PlatformID.WinCE ? PlatformType.WindowsCe : PlatformType.WindowsNt;
        }

        #endregion

        #region Properties

        public RequestId Id { get; set; }
        public Topic<string> Topic { get; set; }
        public EndPoint RequestEndPoint { get; set; }
        /// <summary>
        /// Only the copy constructor sets this; otherwise it stays null until assigned.
        /// </summary>
        public EndPoint ResponseEndPoint { get; set; }
        public RequestDeliveryConnectionType ConnectionType { get; set; }
        public int DeliveryTimeout { get; set; }
        public RequestDeliveryType DeliveryType { get; set; }
        public RequestDeliveryVerificationType VerificationType { get; set; }
        public PlatformType PlatformType { get; private set; }

        #endregion
    }
}
