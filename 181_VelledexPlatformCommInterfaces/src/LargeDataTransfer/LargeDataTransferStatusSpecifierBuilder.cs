/*
 * Builds the STATUS request sent to LDT_STATUS_RECEIVER on the named platform. It carries an empty
 * StatusTopicData and uses NotGuaranteed delivery. A null platformName throws
 * ArgumentNullException and an empty one throws ArgumentException, both from PlatformId.
 */
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    public static class LargeDataTransferStatusSpecifierBuilder
    {
        #region Methods

        public static RequestSpecifier<StatusTopicData> Build(string platformName)
        {
            var receiver = new EndPoint(new PlatformId(platformName), new ApplicationId("LDT_STATUS_RECEIVER"));

            var data = new StatusTopicData();
            var topic = new Topic<string>("STATUS");
            var topicData = new TopicData<StatusTopicData>(data);

            return new RequestSpecifier<StatusTopicData>(topic, topicData, receiver, new UserContext()) { DeliveryType = RequestDeliveryType.NotGuaranteed };
        }

        #endregion
    }
}
