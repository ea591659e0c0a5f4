/*
 * Answers two request topics on a local endpoint: one counts the stored messages that match a set
 * of destination filters, and the other deletes those messages and marks each as failed. Both
 * topics find their matches through QueryMessageIds, which filters the headers read from the
 * injected message storage. The constructor checks and stores its dependencies and then calls
 * Start as its last step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

namespace Velledex.PlatformComm.Requests
{
    public class LocalRequestManagerReceiver : RequestReceiverBase<TopicEndPoint[], int>
    {
        private readonly IMessageDeliveryTracker _messageDeliveryTracker;
        private readonly IMessageStorage _messageStorage;
        private readonly ILog _log;

        public LocalRequestManagerReceiver(string localPlatform, IMessageDeliveryTracker messageDeliveryTracker, IMessageStorage messageStorage)
            : base(
                new EndPoint(new PlatformId(localPlatform), new ApplicationId("LRM_RECEIVER")),
                new[] { new Topic<string>("REMOVE_REQUESTS"), new Topic<string>("QUERY_REQUESTS") },
                false,
                false)
        {
            if (messageDeliveryTracker == null)
            {
                throw new ArgumentNullException("messageDeliveryTracker");
            }

            if (messageStorage == null)
            {
                throw new ArgumentNullException("messageStorage");
            }

            _messageDeliveryTracker = messageDeliveryTracker;
            _messageStorage = messageStorage;
            _log = LogManager.Logger;
            // Start is called only after every field is assigned, so it comes last in the
            // constructor.
            Start();
        }

        protected override void ProcessRequest(RequestSpecifier<TopicEndPoint[]> requestSpecifier)
        {
            _log.Trace("Processing a request: {0}", requestSpecifier);
            TopicEndPoint[] topicEndPoints = requestSpecifier.TopicRequestData.Data;

            switch (requestSpecifier.Topic.Tag)
            {
                case "REMOVE_REQUESTS":
                    // The matching IDs are collected before the work item is queued, so the
                    // response can report messageIds.Length at once, while deletion runs later on
                    // the thread pool. The count is the number matched, not a confirmed number
                    // deleted.
                    string[] messageIds = QueryMessageIds(topicEndPoints);
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        foreach (string messageId in messageIds)
                        {
                            _messageStorage.Delete(messageId, true);
                            _messageDeliveryTracker.MarkAsFailed(messageId);
                        }
                    });
                    SendResponse(requestSpecifier.Id, new Status(true), new TopicData<int>(messageIds.Length));
                    return;

                case "QUERY_REQUESTS":
                    // This is the same query as the removal topic, but nothing is deleted, so the
                    // count reflects the storage as it is now.
                    int count = QueryMessageIds(topicEndPoints).Length;
                    SendResponse(requestSpecifier.Id, new Status(true), new TopicData<int>(count));
                    return;
            }

            // Any tag other than the two handled above ends here, and the exception goes back to
            // the caller of ProcessRequest.
            throw new NotSupportedException(string.Format("Unsupported topic: {0}", requestSpecifier.Topic.Tag));
        }

        /// <summary>
        /// Cancellation, pausing and resuming only log a warning and leave the request untouched.
        /// </summary>
        protected override void ProcessCancellation(RequestSpecifier<TopicEndPoint[]> requestSpecifier)
        {
            _log.Warn("Cancellation is not supported");
        }

        protected override void ProcessPausing(RequestSpecifier<TopicEndPoint[]> requestSpecifier)
        {
            _log.Warn("Pausing is not supported");
        }

        protected override void ProcessResuming(RequestSpecifier<TopicEndPoint[]> requestSpecifier)
        {
            _log.Warn("Resuming is not supported");
        }

        private string[] QueryMessageIds(TopicEndPoint[] topicsEndPoints)
        {
            // An empty filter list means that field is not filtered. A lone entry that is empty or
            // equal to PlatformId.Any.Id is cleared to act as a wildcard. For example, two end
            // points that both name Any collapse to one entry and match every server, but "A" plus
            // Any stay as two literal entries.
            List<string> platforms = topicsEndPoints
                .Where(te => te.EndPoint != null && te.EndPoint.Platform != null)
                .Select(te => te.EndPoint.Platform.Id)
                .Distinct()
                .ToList();
            if (platforms.Count == 1 && (string.IsNullOrEmpty(platforms[0]) || platforms[0].CmpCase(PlatformId.Any.Id)))
            {
                platforms.Clear();
            }

            List<string> applications = topicsEndPoints
                .Where(te => te.EndPoint != null && te.EndPoint.Application != null)
                .Select(te => te.EndPoint.Application.Id)
                .Distinct()
                .ToList();
            if (applications.Count == 1 && (string.IsNullOrEmpty(applications[0]) || applications[0].CmpCase(ApplicationId.Any.Id)))
            {
                applications.Clear();
            }

            // Topics are made distinct by Tag using CmpCase, and a null Topic is skipped. A single
            // topic with an empty tag is cleared, which disables topic filtering.
            List<Topic<string>> topics = topicsEndPoints
                .Where(te => te.Topic != null)
                .Select(te => te.Topic)
                .Distinct(new Velledex.Dragon.Utility.Comparer<Topic<string>>((t1, t2) => t1.Tag.CmpCase(t2.Tag)))
                .ToList();
            if (topics.Count == 1 && string.IsNullOrEmpty(topics[0].Tag))
            {
                topics.Clear();
            }

            // A header is kept only when every non-empty filter accepts it. Platforms are checked
            // against DestinationAddress.Server, applications against
            // DestinationAddress.Application, and topics through
            // RequestHandlerBase.IsMessageTaskSupported with the two listed suffixes.
            return _messageStorage.GetHeaders()
                .Where(h => (!platforms.Any() || platforms.Contains(h.DestinationAddress.Server))
                    && (!applications.Any() || applications.Contains(h.DestinationAddress.Application))
                    && (!topics.Any() || RequestHandlerBase.IsMessageTaskSupported(h, topics, new List<string> { "_REQUEST_BEGIN", "_REQUEST_END" })))
                .Select(h => h.Id)
                .ToArray();
        }
    }
}
