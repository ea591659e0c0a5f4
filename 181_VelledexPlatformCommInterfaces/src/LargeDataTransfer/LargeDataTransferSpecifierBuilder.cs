/*
 * Builds the guaranteed-delivery TRANSFER request that asks for one file to be moved between
 * platforms. A null source or destination platform name falls back to
 * PlatformManager.LocalPlatformName, so both null copies locally. The request goes to LDT_RECEIVER
 * on the destination platform. Its payload names LDT_FILE_SERVER on the source platform and LDT on
 * the destination platform as the two ends of the copy.
 */
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    public static class LargeDataTransferSpecifierBuilder
    {
        #region Methods

        public static RequestSpecifier<TransferTopicData> Build(string fileName, string sourcePlatform, string destinationPlatform, string destinationDirectory = null)
        {
            // An empty string is not replaced here; PlatformId then throws ArgumentException for
            // it.
            destinationPlatform = destinationPlatform ?? PlatformManager.LocalPlatformName;
            sourcePlatform = sourcePlatform ?? PlatformManager.LocalPlatformName;

            var receiver = new EndPoint(new PlatformId(destinationPlatform), new ApplicationId("LDT_RECEIVER"));

            var source = new EndPoint(new PlatformId(sourcePlatform), new ApplicationId("LDT_FILE_SERVER"));
            var destinationEp = new EndPoint(new PlatformId(destinationPlatform), new ApplicationId("LDT"));

            // A null fileName makes TransferTopicData throw ArgumentNullException; a null
            // destinationDirectory is stored as null.
            var data = new TransferTopicData(fileName, destinationDirectory, source, destinationEp);
            var topic = new Topic<string>("TRANSFER");
            var topicData = new TopicData<TransferTopicData>(data);

            // The initializer runs after the constructor, overriding its NotGuaranteed default.
            return new RequestSpecifier<TransferTopicData>(topic, topicData, receiver, new UserContext()) { DeliveryType = RequestDeliveryType.Guaranteed };
        }

        public static RequestSpecifier<TransferTopicData> Build(string fileName, string destinationPlatform)
        {
            // Always uses the local platform as source and passes no destination directory.
            return Build(fileName, PlatformManager.LocalPlatformName, destinationPlatform);
        }

        #endregion
    }
}
