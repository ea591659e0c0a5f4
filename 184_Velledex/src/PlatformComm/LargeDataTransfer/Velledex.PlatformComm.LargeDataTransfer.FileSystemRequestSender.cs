/*
 * Sends file-system requests (browse, create, delete, move, copy) for large data transfer items
 * from a local application endpoint to a named platform. The static Build methods each wrap an
 * LdtItem in a request specifier that carries the matching topic name. A caller passes that
 * specifier to BeginGetLdtItems, then hands the returned operation to EndGetLdtItems to read the
 * resulting items.
 */
using System;
using System.Collections.Generic;

using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.Requests;

namespace Velledex.PlatformComm.LargeDataTransfer
{
    /// <summary>
    /// The base class is closed over LdtItem for request data and LdtItemsData for replies, so
    /// every topic this sender handles yields an item collection.
    /// </summary>
    public class FileSystemRequestSender : RequestSenderBase<LdtItem, LdtItemsData>
    {
        private readonly ILog _log = LogManager.Logger;
        
        /// <summary>
        /// The sender's own endpoint is the local platform plus the caller's application id, and it
        /// registers exactly the five topic names that the Build methods below use.
        /// </summary>
        public FileSystemRequestSender(string appId)
            : base(new EndPoint(
                new PlatformId(PlatformManager.LocalPlatformName),
                new ApplicationId(appId)),
                new[]
            {
                new Topic<string>("LDT_BROWSE"),
                new Topic<string>("LDT_CREATE"),
                new Topic<string>("LDT_DELETE"),
                new Topic<string>("LDT_MOVE"),
                new Topic<string>("LDT_COPY")
            },
                true,
                true)
        {
        }
        
        public IAsyncOperation BeginGetLdtItems(
            RequestSpecifier<LdtItem> specifier,
            AsyncOperationCallback callback,
            object state = null)
        {
            // The null case is logged before throwing, so the failure appears in the log even if
            // the caller swallows the exception.
            if (specifier == null)
            {
                _log.Error("The request specifier is null");
                throw new ArgumentNullException(nameof(specifier));
            }

            return BeginRequest(specifier, callback, state);
        }

        /// <summary>
        /// The result is read as LdtItemsData whichever of the five topics the request used, so
        /// create, delete, move and copy replies are also returned as item lists.
        /// </summary>
        public IEnumerable<LdtItem> EndGetLdtItems(IAsyncOperation asyncResult)
        {
            return EndRequest(asyncResult).TopicResultData.Data.Items;
        }
        
        /// <summary>
        /// The path is wrapped as a Folder item, and browsePattern is passed through unchanged,
        /// including when it is null.
        /// </summary>
        public static RequestSpecifier<LdtItem> BuildBrowseSpecifier(
            string platform, string path, string browsePattern = null)
        {
            return
                BuildSpecifier(
                    platform,
                    new LdtItem(LdtItemType.Folder, path, browsePattern),
                    "LDT_BROWSE");
        }

        public static RequestSpecifier<LdtItem> BuildCreateItemSpecifier(
            string platform,
            LdtItem item)
        {
            return
                BuildSpecifier(
                    platform,
                    item,
                    "LDT_CREATE");
        }

        public static RequestSpecifier<LdtItem> BuildDeleteItemSpecifier(
            string platform,
            LdtItem item)
        {
            return
                BuildSpecifier(
                    platform,
                    item,
                    "LDT_DELETE");
        }

        public static RequestSpecifier<LdtItem> BuildMoveItemSpecifier(
            string platform,
            LdtItem item)
        {
            return
                BuildSpecifier(
                    platform,
                    item,
                    "LDT_MOVE");
        }

        public static RequestSpecifier<LdtItem> BuildCopyItemSpecifier(
            string platform,
            LdtItem item)
        {
            return
                BuildSpecifier(
                    platform,
                    item,
                    "LDT_COPY");
        }

        /// <summary>
        /// All five public builders route here and differ only in the topic name and in whether the
        /// caller or this method builds the item.
        /// </summary>
        private static RequestSpecifier<LdtItem> BuildSpecifier(
            string platform,
            LdtItem item,
            string topicName)
        {
            // Requests are always addressed to the LDT_SERVER_RECEIVER application on the target
            // platform; only the platform name varies.
            var endpoint = new EndPoint(new PlatformId(platform), new ApplicationId("LDT_SERVER_RECEIVER"));
            var requestData = new TopicData<LdtItem>(item);

            // Each specifier gets a new default UserContext and is marked for publish-subscribe
            // delivery rather than the default delivery type.
            return new RequestSpecifier<LdtItem>(
                    new Topic<string>(topicName),
                    requestData,
                    endpoint,
                    new UserContext())
                {
                    DeliveryType = RequestDeliveryType.PublishSubscribe
                };
        }
    }
}
