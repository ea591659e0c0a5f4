/*
 * Sends topic requests to other applications over a message broker and tracks each one until a
 * result, a delivery failure or a timeout completes it. BeginRequest saves an AsyncResult wrapped
 * in a delivery entry. It then builds and sends a "_REQUEST_BEGIN" message whose destination may
 * be resolved from enrollment storage and connected-platform data. Incoming "_REQUEST_END" and
 * "_REQUEST_STATE_CHANGED" messages, failed-delivery notices and a one-second timer then complete
 * or update that entry by request ID. The delivery list and the message-ID-to-request-ID map are
 * shared state, accessed under _syncObject, and EndRequest removes the entry once the caller
 * collects the result.
 */
namespace Velledex.PlatformComm.Requests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Infrastructure.Connectivity.Connections;
    using Infrastructure.Messaging.Common;

    using Velledex.Dragon.Utility;

    using Enrollment;
    using Enrollment.Local;
    using Enrollment.Local.Storage;

    using Interfaces.Enrollment;
    using Interfaces.Requests;
    using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

    /// <summary>
    /// TTopicData is the payload type carried by the outgoing RequestSpecifier, and TTopicResult is
    /// the payload type expected back in the RequestResult.
    /// </summary>
    public abstract class RequestSenderBase<TTopicData, TTopicResult> : RequestHandlerBase, IRequestSender<TTopicData, TTopicResult>
    {
        #region Constructors and Destructors

        /// <summary>
        /// The timer is created with due time 0, so CheckForExpired runs at once and then every
        /// DeliveriesTrackingDelayMilliseconds. An expired delivery is noticed only on a tick, so
        /// completion can lag its limit by up to one period (1000 ms).
        /// </summary>
        protected RequestSenderBase(EndPoint localEndPoint, IEnumerable<Topic<string>> supportedTopics, bool launchPlatComm = true, bool autoStart = true) : base(localEndPoint, supportedTopics, launchPlatComm, autoStart)
        {
            _timer = new Timer(CheckForExpired,  null, 0, DeliveriesTrackingDelayMilliseconds);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Validates the specifier, stamps the local endpoint as the reply address and registers
        /// the request before sending it. The returned IAsyncOperation is what EndRequest,
        /// PauseRequest, ResumeRequest and CancelRequest expect back.
        /// </summary>
        public IAsyncOperation BeginRequest(RequestSpecifier<TTopicData> specifier, AsyncOperationCallback callback = null, object state = null)
        {
            if (null == specifier)
            {
                throw new ArgumentNullException("specifier");
            }

            if (!IsTopicSupported(specifier.Topic))
            {
                // The message guards against a null Topic so that formatting the error cannot
                // itself throw.
                throw new InvalidOperationException(string.Format("The specified topic {0} is not supported", specifier.Topic != null ? specifier.Topic.Tag : null));
            }

            this.EnsurePlatCommRunning();

            // Assign response End Point for the message routing
            specifier.ResponseEndPoint = LocalEndPoint;

            AsyncResult<TTopicData, TTopicResult> requestResult = new AsyncResult<TTopicData, TTopicResult>(specifier);
            // The entry must exist before Begin receives SendBeginRequest, because
            // SendBeginRequest finds its delivery with Single, which throws when no entry matches
            // the request ID.
            this.SaveAsyncResult(requestResult);

            return requestResult.Begin(callback, state, this.SendBeginRequest);
        }

        public RequestResult<TTopicResult> EndRequest(IAsyncOperation result)
        {
            this.EnsurePlatCommRunning();

            // throwIfNotExists is false so that a request whose entry CheckForExpired has already
            // removed can still be passed here and ended.
            AsyncResult<TTopicData, TTopicResult> requestResult = this.CheckAsyncResult(result, false);

            try
            {
                return requestResult.End();
            }
            finally
            {
                // The finally removes the delivery entry whether End returns or throws;
                // DeleteAsyncResult ignores an ID that is already gone.
                this.DeleteAsyncResult(requestResult.RequestSpecifier.Id);
            }
        }

        /// <summary>
        /// Pause, resume and cancel only send a management message; the local AsyncResult is not
        /// changed here, and the message is recorded in neither the map nor the delivery list.
        /// </summary>
        public void PauseRequest(IAsyncOperation result)
        {
            this.EnsurePlatCommRunning();

            lock (this._syncObject)
            {
                // With the default throwIfNotExists, a request whose entry was removed by
                // EndRequest or by expiry throws InvalidOperationException here.
                AsyncResult<TTopicData, TTopicResult> requestResult = this.CheckAsyncResult(result);

                this.SendManagementRequest("_REQUEST_PAUSE", requestResult.RequestSpecifier);
            }
        }

        public void ResumeRequest(IAsyncOperation result)
        {
            this.EnsurePlatCommRunning();

            lock (this._syncObject)
            {
                AsyncResult<TTopicData, TTopicResult> requestResult = this.CheckAsyncResult(result);

                this.SendManagementRequest("_REQUEST_RESUME", requestResult.RequestSpecifier);
            }
        }

        public void CancelRequest(IAsyncOperation result)
        {
            this.EnsurePlatCommRunning();

            lock (this._syncObject)
            {
                AsyncResult<TTopicData, TTopicResult> requestResult = this.CheckAsyncResult(result);

                this.SendManagementRequest("_REQUEST_CANCEL", requestResult.RequestSpecifier);
            }
        }
       
        #endregion

        #region Methods

        /// <summary>
        /// Dispatches on the task suffix: results complete the matching request, state changes
        /// update it, and any other task is only logged.
        /// </summary>
        protected internal override void HandleMessage(IMessage message)
        {
            if (message.Header.Task.EndsWith("_REQUEST_END"))
            {
                RequestResult<TTopicResult> requestResult;
                Exception exception = null;

                // The body must be a string; this cast throws InvalidCastException for any other
                // body type.
                string resultMessage = (string)message.Body;

                // A failed remote request carries its exception as the result data, so the body is
                // read as RequestResult<Exception>. It is then rebuilt as a
                // RequestResult<TTopicResult> with empty topic data, while the exception travels
                // separately to HandleRequestResult.
                if (message.HasException)
                {
                    try
                    {
                        RequestResult<Exception> exceptionRequestResult = (RequestResult<Exception>)Serializer.Deserialize(resultMessage, typeof(RequestResult<Exception>));
                        exception = exceptionRequestResult.TopicResultData.Data;

                        requestResult = new RequestResult<TTopicResult>(
                            new RequestSpecifierBase(
                                exceptionRequestResult.Topic,
                            exceptionRequestResult.RequestEndPoint,
                            exceptionRequestResult.UserContext,
                            exceptionRequestResult.ConnectionType,
                            exceptionRequestResult.DeliveryTimeout,
                            exceptionRequestResult.DeliveryType,
                            exceptionRequestResult.VerificationType),
                            exceptionRequestResult.Status,
                            new TopicData<TTopicResult>());

                        // The ID is copied because CompleteAsyncResult matches the pending request
                        // by it, and it is not among the constructor arguments above.
                        requestResult.Id = exceptionRequestResult.Id;
                    }
                    catch (Exception)
                    {
                        // When the body cannot be read, the message is dropped and the pending
                        // request stays registered. It can then only be completed by
                        // CheckForExpired or HandleMessageDelivery.
                        Log.Error(
                            "Message ({0}) {1}, unable to deserialize body. Type: {2}",
                            message.Header.Id, 
                            message.Header.Task, 
                            message.ExceptionTypeName);

                        return;
                    }
                }
                else
                {
                    requestResult = (RequestResult<TTopicResult>)Serializer.Deserialize(resultMessage, typeof(RequestResult<TTopicResult>));
                }

                if (requestResult == null)
                {
                    Log.Error("Message ({0}) {1} body type must be RequestResult", message.Header.Id, message.Header.Task);
                    return;
                }

                this.HandleRequestResult(requestResult, exception);
            }
            else if (message.Header.Task.EndsWith("_REQUEST_STATE_CHANGED"))
            {
                // Body as string yields null for a non-string body rather than throwing, unlike
                // the cast in the result branch.
                var requestState = (AsyncOperationState)Serializer.Deserialize(message.Body as string, typeof(AsyncOperationState));

                if (requestState == null)
                {
                    Log.Error("Message ({0}) {1} body type must be AsyncOperationState", message.Header.Id, message.Header.Task);
                    return;
                }

                this.HandleRequestStateChanged(requestState);
            }
            else
            {
                Log.Error("Message ({0}) {1} is not supported or has a wrong data", message.Header.Id, message.Header.Task);
            }
        }

        /// <summary>
        /// Only failed deliveries act; a successful one leaves the map entry in place until the
        /// result arrives. Every failure kind is reported to the caller as a TimeoutException.
        /// </summary>
        protected internal override void HandleMessageDelivery(string messageId, MessageDeliveryResult deliveryResult)
        {            
            lock (this._syncObject)
            {
                if (deliveryResult != MessageDeliveryResult.Success)
                {
                    Log.Warn("Message delivery failed. Message ID: {0}. Result: {1}", messageId, deliveryResult);

                    // Management messages from PauseRequest, ResumeRequest and CancelRequest never
                    // enter the map, so their failures end here. So do failures reported after the
                    // request's mapping was already removed on completion.
                    if (!this._messageIdToSpecifierIdMap.ContainsKey(messageId))
                    {
                        Log.Trace("No request ID is found for a message ID: {0}", messageId);
                        return;
                    }

                    RequestId requestId = this._messageIdToSpecifierIdMap[messageId];
                    // CompleteAsyncResult takes _syncObject again on this thread, which a C# lock
                    // allows because it is reentrant.
                    CompleteAsyncResult(requestId, null, new TimeoutException("The request was not delivered in the specified amount of time"));
                }
            }            
        }

        protected internal override bool IsMessageTaskSupported(IMessage message)
        {
            // Only result and state-change tasks are accepted; the begin and management tasks are
            // ones this class sends rather than receives.
            var supportedTasks = new List<string> { "_REQUEST_END", "_REQUEST_STATE_CHANGED" };
            return this.IsMessageTaskSupported(message, supportedTasks);
        }

        /// <summary>
        /// The timer is disposed while the lock is held. A callback that is already waiting can
        /// still run CheckForExpired once after this point.
        /// </summary>
        protected internal override void DisposeInternal()
        {
            lock (this._syncObject)
            {
                // _connectedPlatforms exists only if ChoseTopicEndPoint ran, and it is disposed on
                // every call; _isDisposed here only limits the trace message to the first call.
                if (this._connectedPlatforms != null)
                {
                    this._connectedPlatforms.Dispose();
                }

                if (!this._isDisposed)
                {
                    Log.Trace("The sender base has been disposed");
                    this._isDisposed = true;
                }

                _timer.Dispose();
            }

            // Base disposal runs after this class's lock is released.
            base.DisposeInternal();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles Unmatched request results
        /// </summary>
        /// <param name="result"></param>
        /// <param name="exception"></param>
        protected virtual void HandleUnhandledRequestResult(RequestResult<TTopicResult> result, Exception exception)
        {
            // When the call comes from HandleMessageDelivery, result is null and only exception is
            // set. When it comes from a "_REQUEST_END" message, both come from that message.
            Log.Warn("On request complete. Request {0} was not found in the sended requests", result.Id);
        }

        #endregion

        #region Methods

        private IMessage CreateBeginRequestMessage(RequestSpecifierBase specifier)
        {
            Message message = new Message();

            // Maps the request verification type to the message one: SourceApplication stays
            // SourceApplication and every other value becomes AllReceivers.
            Func<RequestDeliveryVerificationType, MessageDeliveryVerificationType> select = rdvt => {
                switch (rdvt)
                {
                    case RequestDeliveryVerificationType.SourceApplication:
                        return MessageDeliveryVerificationType.SourceApplication;
                    default:
                        return MessageDeliveryVerificationType.AllReceivers;
                }
            };

            // The source is the reply endpoint set in BeginRequest, and the destination starts as
            // the requested endpoint; the branches below may overwrite the destination with
            // resolved IDs.
            message.Header = new MessageHeader
            {
                Task = specifier.Topic.Tag + "_REQUEST_BEGIN",
                Type = MessageType.Request,
                SourceAddress = new Address
                {
                    Server = specifier.ResponseEndPoint.Platform.Id,
                    Application = specifier.ResponseEndPoint.Application.Id
                },
                DestinationAddress = new Address
                {
                    Server = specifier.RequestEndPoint.Platform.Id,
                    Application = specifier.RequestEndPoint.Application.Id
                },
               
                ConnectionType = SelectConnectionType(specifier.ConnectionType),
                MessageDeliveryTimeout = specifier.DeliveryTimeout,
                DeliveryType = ConvertToMessageDeliveryType(specifier.DeliveryType),
                VerificationType = select(specifier.VerificationType)
            };

            // if platform is not specified -> resolve it from the Registration storage 
            if (specifier.RequestEndPoint.Platform.Id.Equals(PlatformId.Any.Id))
            {
                // Only the server is replaced; the application ID stays as requested, whether it
                // is specific or Any.
                var endPoint = ChoseTopicEndPoint(specifier.Topic);
                message.Header.DestinationAddress.Server = endPoint.Platform.Id;
            }
            else if (specifier.RequestEndPoint.Application.Id.Equals(ApplicationId.Any.Id))
            {
                // if Platform is specified, and Application is requested to be resolved - resolve It anyway
                // in case there are several applications found for the Topic.
                EnrollmentResolver appResolver = new EnrollmentResolver(new EnrollmentStorage());
                // A new resolver and storage are built on every call in this branch, unlike the
                // cached _topicResolver used when the platform is Any.
                var appEndPoints = new List<EndPoint>(appResolver.GetApplications(specifier.RequestEndPoint.Platform, specifier.Topic));
                if (appEndPoints.Count < 1)
                {
                    throw new TopicNotResolvedException(string.Format("Unable to resolve endpoint for Topic {0} ; Platform {1}", specifier.Topic.Tag, specifier.RequestEndPoint.Platform.Id));
                }
                // With several applications the first one returned wins, and both the server and
                // the application IDs are taken from it.
                message.Header.DestinationAddress.Server = appEndPoints[0].Platform.Id;
                message.Header.DestinationAddress.Application = appEndPoints[0].Application.Id;
            }

            // The serialized body is the whole specifier, including the ResponseEndPoint assigned
            // in BeginRequest. It does not include the resolved destination, which is written only
            // into the header.
            message.Body = Serializer.Serialize(specifier);
            return message;
        }

        /// <summary>
        /// Resolve endPoint based on Topic.
        /// </summary>
        /// <param name="topic">   Requested topic. </param>
        /// <returns>   EndPoint. </returns>
        private EndPoint ChoseTopicEndPoint(Topic<String> topic)
        {
            // The resolver and the connected-platforms reader are created on first use and then
            // reused. The reader is named from the local application ID plus "_TOPIC_RESOLVER" and
            // is disposed in DisposeInternal.
            if (this._topicResolver ==  null)
	        {
                this._topicResolver = new EnrollmentResolver(new EnrollmentStorage());    
	        }

            if (this._connectedPlatforms == null)
            {
                this._connectedPlatforms = new MmfConnectedPlatforms(string.Format("{0}{1}", this.LocalEndPoint.Application.Id, "_TOPIC_RESOLVER"), false);
            }

            // Candidates keep the resolver's order, and every pass below takes the first match in
            // that order, so that order decides between equally good endpoints.
            var availableEndPoints = new List<EndPoint>(_topicResolver.GetEndPoints(topic));
            if (availableEndPoints.Count < 1)
            {
                throw new TopicNotResolvedException(string.Format("Unable to resolve endpoint for Topic {0}", topic.Tag));
            }
            var connected = _connectedPlatforms.GetConnectedPlatforms().ToList();
            // This is a lazy query, so it is re-evaluated for each candidate against the same
            // connected list.
            var onlinePlatformsWithConnectivity = connected.Where(p =>p.AvailableConnectionTypes.Contains(ConnectionType.Transport) || p.AvailableConnectionTypes.Contains(ConnectionType.Local));
                     
            // Three passes pick the endpoint: first a candidate on a connected platform offering
            // Transport or Local, then one on any connected platform, then the first candidate
            // even if its platform is offline. Example: candidates A, B, C with B connected by
            // another type only and C offering Local gives C; with only B connected it gives B;
            // with none connected it gives A.
            EndPoint endPoint = availableEndPoints.FirstOrDefault(ep => onlinePlatformsWithConnectivity.Any(platform => platform.Id.Id.Equals(ep.Platform.Id)));
            if (endPoint != null)
            {
                Log.Debug("Found USB:{0} for topic {1}", endPoint, topic.Tag);
            }
            
            if (endPoint == null)
            {
                endPoint = availableEndPoints.FirstOrDefault(ep => connected.Any(platform => platform.Id.Id.Equals(ep.Platform.Id)));
                if (endPoint != null)
                {
                    Log.Debug("Found TCP:{0} for topic {1}", endPoint, topic.Tag);
                }
            }

            if (endPoint == null)
            {
                // First cannot throw here because the empty case already threw above.
                endPoint = availableEndPoints.First();
                if (endPoint != null)
                {
                    Log.Debug("Found OFFLINE:{0} for topic {1}", endPoint, topic.Tag);
                }
            }
            return endPoint;
        }

        /// <summary>
        /// Builds the message and sends it, then records its message ID and starts delivery
        /// tracking for the request saved by BeginRequest.
        /// </summary>
        private void SendBeginRequest(RequestSpecifier<TTopicData> specifier)
        {
            IMessage message = this.CreateBeginRequestMessage(specifier);

            // Ensure that Message ID is in place
            message.Header.EnsureIdExist();

            // The header ID ensured above becomes the map key that HandleMessageDelivery later
            // looks up by message ID.
            this.MessageBroker.Send(message);

            lock (this._syncObject)
            {
                // Dictionary.Add throws ArgumentException if the same message ID is already
                // mapped.
                this._messageIdToSpecifierIdMap.Add(message.Header.Id, specifier.Id);
                // Single requires exactly one delivery entry for this request ID; it throws if
                // SaveAsyncResult was skipped or the ID was saved twice.
                var delivery = this._requestDeliveries.Single(rd => rd.Item.RequestSpecifier.Id.Id == specifier.Id.Id);

                // A not-guaranteed request with a zero timeout still gets an 8000 ms limit. Every
                // other request uses its own DeliveryTimeout as given.
                if (specifier.DeliveryType == RequestDeliveryType.NotGuaranteed && specifier.DeliveryTimeout == 0)
                {
                    delivery.Start(NotGuaranteedConfirmationTimeout);
                }
                else
                {
                    delivery.Start(specifier.DeliveryTimeout);
                }
            }
        }

        /// <summary>
        /// Sends without recording a map entry or starting delivery tracking, so a failed delivery
        /// of these messages is only logged by HandleMessageDelivery.
        /// </summary>
        private void SendManagementRequest(string taskNamePostfix, RequestSpecifier<TTopicData> requestSpecifier)
        {
            IMessage message = CreateManagementMessage(taskNamePostfix, requestSpecifier);

            this.MessageBroker.Send(message);
        }

        /// <summary>
        /// The body is only the request ID, and no connection type, timeout or verification type is
        /// set. The destination comes from the specifier's RequestEndPoint as given, since
        /// CreateBeginRequestMessage wrote resolved IDs only into the begin message's header, so
        /// Any IDs stay unresolved here.
        /// </summary>
        private static IMessage CreateManagementMessage(string taskNamePostfix, RequestSpecifier<TTopicData> requestSpecifier)
        {
            return new Message
                                  {
                                      Header = new MessageHeader
                                                   {
                                                       Task = requestSpecifier.Topic.Tag + taskNamePostfix,
                                                       Type =
                                                           MessageType.Management,
                                                       SourceAddress =
                                                           new Address
                                                               {
                                                                   Server
                                                                       =
                                                                       requestSpecifier
                                                                       .ResponseEndPoint
                                                                       .Platform
                                                                       .Id,
                                                                   Application
                                                                       =
                                                                       requestSpecifier
                                                                       .ResponseEndPoint
                                                                       .Application
                                                                       .Id
                                                               },
                                                       DestinationAddress =
                                                           new Address
                                                               {
                                                                   Server = requestSpecifier
                                                                         .RequestEndPoint
                                                                         .Platform
                                                                         .Id,
                                                                   Application =
                                                                       requestSpecifier
                                                                       .RequestEndPoint
                                                                       .Application
                                                                       .Id
                                                               },
                           
                                                       DeliveryType =
                                                           ConvertToMessageDeliveryType
                                                           (requestSpecifier
                                                           .DeliveryType)
                                                   },
                                      Body =
                                          Serializer.Serialize(
                                              requestSpecifier.Id)
                                  };
        }

        private void HandleRequestStateChanged(AsyncOperationState state)
        {
            // State updates match by operation ID; a late update for a removed request is logged
            // and ignored.
            AsyncResult<TTopicData, TTopicResult> requestResult = this.GetAsyncResult(state.OperationId);

            if (null == requestResult)
            {
                Log.Warn("On state changed. Request {0} was not found in the sended requests", state.OperationId);
                return;
            }

            requestResult.SetState(state);
        }

        private void HandleRequestResult(RequestResult<TTopicResult> result, Exception exception = null)
        {
            // result.Id identifies the request; for error results it was copied in HandleMessage.
            this.CompleteAsyncResult(result.Id, result, exception);
        }

        /// <summary>
        /// The map entry is removed under the lock, but the AsyncResult is completed outside it.
        /// This keeps caller callbacks from running while _syncObject is held, except when the
        /// caller is CheckForExpired, which already holds the lock.
        /// </summary>
        private void CompleteAsyncResult(RequestId requestId, RequestResult<TTopicResult> result, Exception exception)
        {
            // Removing the mapping stops a later delivery failure for the same message from
            // completing the request again. The delivery entry itself stays until EndRequest or
            // CheckForExpired removes it.
            lock (this._syncObject)
            {
                if (this._messageIdToSpecifierIdMap.Any(kvp => kvp.Value.Id.Cmp(requestId.Id)))
                {
                    // Single throws if two message IDs map to the same request; each call of
                    // SendBeginRequest adds one mapping for its request.
                    var pair = this._messageIdToSpecifierIdMap.Single(kvp => kvp.Value.Id.Cmp(requestId.Id));
                    this._messageIdToSpecifierIdMap.Remove(pair.Key);
                }
            }

            var requestResult = this.GetAsyncResult(requestId);
            if (null == requestResult)
            {
                // No entry means the request was never saved here or was already removed, so the
                // virtual hook decides what to do with the late result.
                this.HandleUnhandledRequestResult(result, exception);

                return;
            }

            // Completion runs on whichever thread called this method: the message handler, the
            // delivery handler or the timer.
            requestResult.Complete(result, exception);
        }

        private AsyncResult<TTopicData, TTopicResult> CheckAsyncResult(IAsyncOperation result, bool throwIfNotExists = true)
        {
            if (null == result)
            {
                throw new ArgumentNullException("result");
            }

            // Only AsyncResult instances with this sender's exact TTopicData and TTopicResult
            // pass; any other operation fails the cast and is rejected.
            AsyncResult<TTopicData, TTopicResult> requestResult = result as AsyncResult<TTopicData, TTopicResult>;

            if (null == requestResult)
            {
                throw new InvalidOperationException("The passed IAsyncResult object is not supported");
            }

            // Lookup by the request ID shows whether the entry is still in the delivery list.
            if (throwIfNotExists && null == this.GetAsyncResult(requestResult.RequestSpecifier.Id))
            {
                throw new InvalidOperationException("The passed IAsyncResult object is not found in active requests");
            }

            return requestResult;
        }

        private void SaveAsyncResult(AsyncResult<TTopicData, TTopicResult> requestResult)
        {
            lock (this._syncObject)
            {
                // No duplicate check is made; IDs must stay unique because every lookup uses
                // Single or SingleOrDefault, which throw on duplicates.
                this._requestDeliveries.Add(new ItemDelivery<AsyncResult<TTopicData, TTopicResult>>(requestResult));
            }
        }

        private AsyncResult<TTopicData, TTopicResult> GetAsyncResult(RequestId requestId)
        {
            AsyncResult<TTopicData, TTopicResult> requestResult = null;

            lock (this._syncObject)
            {
                // Returns null when no entry matches, which callers treat as an unknown or
                // finished request.
                var delivery = this._requestDeliveries.SingleOrDefault(rd => rd.Item.RequestSpecifier.Id.Id == requestId.Id);
                if (null != delivery)
                {
                    requestResult = delivery.Item;
                }
            }

            return requestResult;
        }

        private void DeleteAsyncResult(RequestId requestId)
        {
            lock (this._syncObject)
            {
                // A missing ID is ignored, so deleting after expiry has already removed the entry
                // does nothing.
                var delivery = this._requestDeliveries.SingleOrDefault(rd => rd.Item.RequestSpecifier.Id.Id == requestId.Id);
                if (null != delivery)
                {
                    this._requestDeliveries.Remove(delivery);
                }
            }
        }

        private void CheckForExpired(object state)
        {
            List<ItemDelivery<AsyncResult<TTopicData, TTopicResult>>> expiredDeliveries;

            lock (this._syncObject)
            {
                // ToList snapshots the expired entries, so the list can be changed afterwards
                // without altering the collection being enumerated.
                expiredDeliveries = this._requestDeliveries.Where(md => md.IsTimeoutExpired).ToList();

                foreach (var delivery in expiredDeliveries)
                {
                    Log.Warn("Request timeout expired. request ID: {0}", delivery.Item.RequestSpecifier.Id);

                    // Each expired request is completed with a TimeoutException while the lock is
                    // still held.
                    this.CompleteAsyncResult(delivery.Item.RequestSpecifier.Id, null, new TimeoutException("The request was not delivered in the specified amount of time"));
                }

                // Entries are removed only after all are completed, so GetAsyncResult still finds
                // each one during completion. Afterwards the entry is gone, which is why
                // EndRequest passes throwIfNotExists as false.
                foreach (var delivery in expiredDeliveries)
                {
                    this._requestDeliveries.Remove(delivery);
                }
            }
        }

        #endregion

        #region Constants and Fields
        /// <summary>
        /// Delay between Message Deliveries. 
        /// </summary>
        private const int DeliveriesTrackingDelayMilliseconds = 1000;
        
        /// <summary>
        /// Timeout Fallback for not guaranteed deliveries. 
        /// </summary>
        private const int NotGuaranteedConfirmationTimeout = 8000;
        
        /// <summary>
        /// Synchronization object. 
        /// </summary>
        private readonly object _syncObject = new object();

        /// <summary>
        /// Holds one entry per begun request, added by SaveAsyncResult and removed by EndRequest or
        /// CheckForExpired; guarded by _syncObject.
        /// </summary>
        private readonly List<ItemDelivery<AsyncResult<TTopicData, TTopicResult>>> _requestDeliveries = new List<ItemDelivery<AsyncResult<TTopicData, TTopicResult>>>();
        /// <summary>
        /// Maps a sent begin message's header ID to its request ID, because delivery failures
        /// report only the message ID. Entries are removed when the request completes.
        /// </summary>
        private readonly Dictionary<string, RequestId> _messageIdToSpecifierIdMap = new Dictionary<string, RequestId>();
        /// <summary>
        /// Created lazily by ChoseTopicEndPoint and disposed in DisposeInternal; it stays null if
        /// no request ever targeted an Any platform.
        /// </summary>
        private MmfConnectedPlatforms _connectedPlatforms;
        /// <summary>
        /// Created lazily by ChoseTopicEndPoint and reused for later Any-platform requests.
        /// </summary>
        private ITopicResolver _topicResolver;
        /// <summary>
        /// Only guards the one-time disposal trace message.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Created in the constructor with CheckForExpired as its callback, and disposed in
        /// DisposeInternal.
        /// </summary>
        private readonly Timer _timer;
        #endregion
    }
}
