/*
 * Serializable request carrying a typed payload on top of the base addressing. The payload must be
 * non-null. Defaults are best-fit connection, timeout 0, non-guaranteed delivery and no
 * verification. Builders that need other values, such as guaranteed delivery, set the properties
 * after construction.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class RequestSpecifier<TTopicData> : RequestSpecifierBase
    {
        #region Properties

        public TopicData<TTopicData> TopicRequestData { get; set; }

        #endregion

        #region Constructors

        public RequestSpecifier(Topic<string> topic, TopicData<TTopicData> topicRequestData, EndPoint requestEndPoint, UserContext userContext, RequestDeliveryConnectionType connectionType = RequestDeliveryConnectionType.UseBestFit, int deliveryTimeout = 0, RequestDeliveryType deliveryType = RequestDeliveryType.NotGuaranteed, RequestDeliveryVerificationType verificationType = RequestDeliveryVerificationType.None)
            : base(topic, requestEndPoint, userContext, connectionType, deliveryTimeout, deliveryType, verificationType)
        {
            if (topicRequestData == null)
            {
                throw new ArgumentNullException("topicRequestData");
            }

            TopicRequestData = topicRequestData;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public RequestSpecifier()
        {}

        #endregion
    }
}
