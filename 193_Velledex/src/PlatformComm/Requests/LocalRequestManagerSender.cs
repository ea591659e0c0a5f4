using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Requests
{
    /// <summary>
    /// This class is used when you want to perform operation on the local request manager
    /// (i.e. query, clean up) as a result of other local requests.
    /// Note: While handling requests that are sent from remote platform and tries to access local RM,
    /// we will always use RequestHandler.LocalRequestManager, instead of using RequestSender.
    /// </summary>
    public class LocalRequestManagerSender : RequestSenderBase<TopicEndPoint[], int>, ILocalRequestManager
    {
        #region Fields

        private readonly ILog _log;

        #endregion Fields

        #region Ctors

        /// <summary>
        /// ctor.
        /// </summary>
        public LocalRequestManagerSender(string appId)
            : base(new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId(appId)),
                   new[] { new Topic<string>("REMOVE_REQUESTS"), new Topic<string>("QUERY_REQUESTS") }, 
                   true, false)
        {
            _log = LogManager.Logger;

            // Start is called last, once the logger field is set, so the sender is ready as soon
            // as the constructor returns.
            Start();
        }

        #endregion ctors

        #region Public Methods

        /// <summary>
        /// Queries the number of pending requests for the specific topic end points.
        /// </summary>
        /// <param name="topicEndPoints">
        /// The topic specifier.
        /// If the topicEndPoints parameter is null or empty, this method will query all the pending requests related to all local topic end points.
        /// If the specified topic end point is not existed in local platform, this method will return 0 without picking timeout.
        /// </param>
        /// <returns>
        /// Returns the number of the pending requests for the specific topic end point. If the parameter topicEndPoints is null or empty,
        /// returns the total number of pending requests related to the local topic end points.
        /// </returns>
        public int QueryRequests(IEnumerable<TopicEndPoint> topicEndPoints)
        {
            // The topic name must be one of the two topics passed to the base constructor, or the
            // request has no registered topic to travel on.
            RequestSpecifier<TopicEndPoint[]> specifier = BuildSpecifier(topicEndPoints, "QUERY_REQUESTS");

            // Sends the request.
            IAsyncOperation ao = BeginRequest(specifier, null, null);
            // EndRequest blocks until the reply arrives or the request fails, so this call is
            // synchronous despite the Begin/End pair.
            return EndRequest(ao).TopicResultData.Data;
        }

        /// <summary>
        /// Cleans up the pending requests related to the specified topic end points.
        /// </summary>
        /// <param name="topicEndPoints">
        /// The topic end point specifiers.
        /// If the topicEndPoints parameter is null or empty, this method will remove all the pending requests related to all local topic end points.
        /// If the specified topic end point is not existed in local platform, this method will return 0 without picking timeout.
        /// </param>
        /// <returns>Returns the total number of the pending requests removed.</returns>
        public int RemoveRequests(IEnumerable<TopicEndPoint> topicEndPoints)
        {
            RequestSpecifier<TopicEndPoint[]> specifier = BuildSpecifier(topicEndPoints, "REMOVE_REQUESTS");

            // Sends the request.
            var ao = BeginRequest(specifier, null, null);
            // The reply carries the number of requests removed, not the number still pending.
            return EndRequest(ao).TopicResultData.Data;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Builds the specifier.
        /// </summary>
        private static RequestSpecifier<TopicEndPoint[]> BuildSpecifier(IEnumerable<TopicEndPoint> topicEndPoints, string topicName)
        {
            var sourceEndPoint = new EndPoint(new PlatformId(PlatformManager.LocalPlatformName), new ApplicationId("LRM_RECEIVER"));
            // The request is addressed to the local platform's "LRM_RECEIVER" application, so the
            // query or clean-up is handled by the request manager of this same platform.
            var topicData = new TopicData<TopicEndPoint[]>((topicEndPoints ?? Enumerable.Empty<TopicEndPoint>()).ToArray());
            var specifier = new RequestSpecifier<TopicEndPoint[]>(new Topic<string>(topicName), topicData, sourceEndPoint, new UserContext());
            specifier.DeliveryType = RequestDeliveryType.Unicast;
            // The timeout is in milliseconds, so 10000 gives the ten-second delivery limit. It
            // bounds how long EndRequest can wait on the local request manager.
            specifier.DeliveryTimeout = 10000;  // 10 seconds.
            return specifier;
        }

        #endregion Private Methods
    }
}
