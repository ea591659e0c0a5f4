namespace Velledex.PlatformComm.Requests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Velledex.Dragon.Utility;
    using Velledex.PlatformComm.Enrollment.Local;
    using Velledex.PlatformComm.Enrollment.Local.Storage;
    using Velledex.PlatformComm.Infrastructure.Messaging.Common;
    using Velledex.PlatformComm.Interfaces.Requests;
    using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

    /// <summary>
    /// The request sender base implementation.
    /// </summary>
    public abstract class RequestSenderBaseOld<TTopicData, TTopicResult> : RequestHandlerBase, IRequestSender<TTopicData, TTopicResult>
    {
        #region Constants and Fields

        /// <summary>
        /// The deliveries tracking delay milliseconds.
        /// </summary>
        private const int DeliveriesTrackingDelayMilliseconds = 1000;

        /// <summary>
        /// The _is disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// The _request deliveries.
        /// </summary>
        private readonly List<ItemDelivery<AsyncResult<TTopicData, TTopicResult>>> _requestDeliveries = new List<ItemDelivery<AsyncResult<TTopicData, TTopicResult>>>();

        /// <summary>
        /// The _sync object.
        /// </summary>
        private readonly object _syncObject = new object();

        /// <summary>
        /// The _message id to specifier id map.
        /// </summary>
        private readonly Dictionary<string, RequestId> _messageIdToSpecifierIdMap = new Dictionary<string, RequestId>();
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestSenderBaseOld"/> class.
        /// </summary>
        /// <param name="localEndPoint">
        /// The local end point.
        /// </param>
        /// <param name="supportedTopics">
        /// The supported topics.
        /// </param>
        /// <param name="launchPlatComm">
        /// The launch Plat Comm.
        /// </param>
        protected RequestSenderBaseOld(EndPoint localEndPoint, IEnumerable<Topic<string>> supportedTopics, bool launchPlatComm = true)
            : base(localEndPoint, supportedTopics, launchPlatComm, true)
        {
            // The tracking thread is a background thread, so it never keeps the process alive. It
            // runs until DisposeInternal sets _isDisposed.
            new Thread(this.TrackRequestTimeoutsUntilDisposed) { IsBackground = true, Name = "REQUEST SENDER: TrackRequestsUntilDisposed" }.Start();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The begin request.
        /// </summary>
        /// <param name="specifier">
        /// The specifier.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The <see cref="IAsyncOperation"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// </exception>
        public IAsyncOperation BeginRequest(
            RequestSpecifier<TTopicData> specifier,
            AsyncOperationCallback callback,
            object state)
        {
            if (specifier == null)
            {
                throw new ArgumentNullException("specifier");
            }

            if (!this.IsTopicSupported(specifier.Topic))
            {
                throw new InvalidOperationException(string.Format("The specified topic {0} is not supported", specifier.Topic != null ? specifier.Topic.Tag : null));
            }

            this.EnsurePlatCommRunning();  

            // Replies are addressed to this sender's own endpoint, which overwrites any
            // ResponseEndPoint the caller set.
            specifier.ResponseEndPoint = this.LocalEndPoint;            

            var asyncResult = new AsyncResult<TTopicData, TTopicResult>(specifier);
            // The result is registered before Begin, because Begin invokes SendBeginRequest, and
            // that method looks up this entry.
            this.SaveAsyncResult(asyncResult);

            return asyncResult.Begin(callback, state, this.SendBeginRequest);
        }

        /// <summary>
        /// The end request.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// The <see cref="RequestResult"/>.
        /// </returns>
        public RequestResult<TTopicResult> EndRequest(IAsyncOperation result)
        {
            this.EnsurePlatCommRunning();
            AsyncResult<TTopicData, TTopicResult> asyncResult = this.CheckAsyncResult(result);

            try
            {
                // The entry is deleted in finally even when End throws, so each operation can be
                // ended only once. A second call fails in CheckAsyncResult with
                // InvalidOperationException.
                return asyncResult.End();
            }
            catch
            {
                throw;
            }
            finally
            {
                this.DeleteAsyncResult(asyncResult.RequestSpecifier.Id);
            }
        }

        /// <summary>
        /// The pause request.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        public void PauseRequest(IAsyncOperation result)
        {             
            this.EnsurePlatCommRunning();
            // Each check and send happen under _syncObject, so the operation cannot be removed
            // between the lookup and building the management message. The broker send also runs
            // under this lock.
            lock (this._syncObject)
            {
                AsyncResult<TTopicData, TTopicResult> asyncResult = this.CheckAsyncResult(result);
                this.SendManagementRequest("_REQUEST_PAUSE", asyncResult.RequestSpecifier.Id);
            }
        }

        /// <summary>
        /// The resume request.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        public void ResumeRequest(IAsyncOperation result)
        {
            this.EnsurePlatCommRunning();
            lock (this._syncObject)
            {
                AsyncResult<TTopicData, TTopicResult> asyncResult = this.CheckAsyncResult(result);
                this.SendManagementRequest("_REQUEST_RESUME", asyncResult.RequestSpecifier.Id);
            }
        }

        /// <summary>
        /// The cancel request.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        public void CancelRequest(IAsyncOperation result)
        {
            this.EnsurePlatCommRunning();
            lock (this._syncObject)
            {
                AsyncResult<TTopicData, TTopicResult> asyncResult = this.CheckAsyncResult(result);
                this.SendManagementRequest("_REQUEST_CANCEL", asyncResult.RequestSpecifier.Id);
            }
        }

        /// <summary>
        /// The handle message.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        protected internal override void HandleMessage(IMessage message)
        {
            // Task names are matched by suffix, because the topic tag is put in front of the fixed
            // postfix; for example, a topic tag "X" gives "X_REQUEST_END".
            if (message.Header.Task.EndsWith("_REQUEST_END"))
            {
                // A body that is not a string is passed on as null, and a null result is only
                // logged and dropped.
                var result = (RequestResult<TTopicResult>)Serializer.Deserialize(message.Body as string, typeof(RequestResult<TTopicResult>));

                if (result == null)
                {
                    Log.Error("Message ({0}) {1} body type must be RequestResult", message.Header.Id, message.Header.Task);
                    return;
                }

                // The remote exception is rebuilt from its type name alone, as a plain Exception
                // carrying that name as its message.
                this.HandleRequestResult(result, message.HasException ? new Exception(message.ExceptionTypeName) : null);
            }
            else if (message.Header.Task.EndsWith("_REQUEST_STATE_CHANGED"))
            {
                var state = (AsyncOperationState)Serializer.Deserialize(message.Body as string, typeof(AsyncOperationState));

                if (state == null)
                {
                    Log.Error("Message ({0}) {1} body type must be AsyncOperationState", message.Header.Id, message.Header.Task);
                    return;
                }

                this.HandleRequestStateChanged(state);
            }
            else
            {
                Log.Error("Message ({0}) {1} is not supported or has a wrong data", message.Header.Id, message.Header.Task);
            }
        }

        /// <summary>
        /// The handle message delivery.
        /// </summary>
        /// <param name="messageId">
        /// The message id.
        /// </param>
        /// <param name="deliveryResult">
        /// The delivery result.
        /// </param>
        protected internal override void HandleMessageDelivery(string messageId, MessageDeliveryResult deliveryResult)
        {
            // Only failed deliveries are acted on. A successful delivery report leaves the request
            // waiting for its _REQUEST_END or for its timeout.
            if (deliveryResult != MessageDeliveryResult.Ok)
            {
                Log.Warn("Message delivery failed. Message ID: {0}. Result: {1}", messageId, deliveryResult);

                RequestId requestId;

                lock (this._syncObject)
                {
                    if (!this._messageIdToSpecifierIdMap.ContainsKey(messageId))
                    {
                        Log.Error("No request ID is found for a message ID: {0}", messageId);
                        return;
                    }

                    requestId = this._messageIdToSpecifierIdMap[messageId];
                }

                // A failed delivery is reported as a TimeoutException whatever the actual delivery
                // result was.
                this.CompleteAsyncResult(requestId, null, new TimeoutException("The request was not delivered in the specified amount of time"));
            }
        }

        /// <summary>
        /// The is message task supported.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected internal override bool IsMessageTaskSupported(IMessage message)
        {
            return this.IsMessageTaskSupported(message, new List<string> { "_REQUEST_END", "_REQUEST_STATE_CHANGED" });
        }

        /// <summary>
        /// The dispose internal.
        /// </summary>
        protected internal override void DisposeInternal()
        {
            // Setting _isDisposed tells the tracking thread to exit on its next pass. Pending
            // requests are not completed here.
            lock (this._syncObject)
            {
                if (!this._isDisposed)
                {
                    Log.Trace("The sender base has been disposed");
                    this._isDisposed = true;
                }
            }

            base.DisposeInternal();
        }
        #endregion

        #region Methods

        /// <summary>
        /// The create begin request message.
        /// </summary>
        /// <param name="specifier">
        /// The specifier.
        /// </param>
        /// <returns>
        /// The <see cref="IMessage"/>.
        /// </returns>
        private static IMessage CreateBeginRequestMessage(RequestSpecifierBase specifier)
        {
            var message = new Message();

            // Any delivery type other than AnyAttempts or LimitedAttempts maps to AtMostOnce.
            Func<RequestDeliveryType, MessageDeliveryType> convertToPlatMessageDeliveryType = requestDeliveryType =>
                {
                    switch (requestDeliveryType)
                    {
                        case RequestDeliveryType.AnyAttempts:
                            return MessageDeliveryType.AnyAttempts;

                        case RequestDeliveryType.LimitedAttempts:
                            return MessageDeliveryType.LimitedAttempts;

                        default:
                            return MessageDeliveryType.AtMostOnce;
                    }
                };

            // Every verification type except DeliveryConfirmed maps to no confirmation.
            Func<RequestDeliveryVerificationType, MessageDeliveryVerificationType> convertToPlatMessageDeliveryVerificationType = requestDeliveryVerificationType =>
            {
                if (requestDeliveryVerificationType == RequestDeliveryVerificationType.DeliveryConfirmed)
                {
                    return MessageDeliveryVerificationType.DeliveryConfirmed;
                }

                return MessageDeliveryVerificationType.NoDeliveryConfirmation;
            };

            message.Header = new MessageHeader
            {
                Task = specifier.Topic.Tag + "_REQUEST_BEGIN",
                Type = MessageType.Inform,
                SourceAddress = new Address { Server = specifier.ResponseEndPoint.Platform.Id, Application = specifier.ResponseEndPoint.Application.Id },
                DestinationAddress = new Address { Server = specifier.RequestEndPoint.Platform.Id, Application = specifier.RequestEndPoint.Application.Id },
                ConnectionType = SelectConnectionType(specifier.ConnectionType),
                MessageDeliveryTimeout = specifier.DeliveryTimeout,
                DeliveryType = convertToPlatMessageDeliveryType(specifier.DeliveryType),
                VerificationType = convertToPlatMessageDeliveryVerificationType(specifier.VerificationType)
            };

            EnrollmentResolver enrollmentResolver;
            List<EndPoint> endPoints;
            // When the target platform is Any, the first endpoint enrolled for the topic is chosen
            // and only its platform is used, so the requested application id is kept. When only
            // the application is Any, both ids come from the first endpoint found on the given
            // platform. An empty lookup throws TopicNotResolvedException, which leaves the caller
            // from SendBeginRequest.
            if (specifier.RequestEndPoint.Platform.Id.Equals(PlatformId.Any.Id))
            {
                enrollmentResolver = new EnrollmentResolver(new EnrollmentStorage());
                endPoints = new List<EndPoint>(enrollmentResolver.GetEndPoints(specifier.Topic));

                if (endPoints.Count < 1)
                {
                    throw new TopicNotResolvedException(string.Format("Unable to resolve endpoint for Topic {0}", specifier.Topic.Tag));
                }

                message.Header.DestinationAddress.Server = endPoints[0].Platform.Id;
            }
            else if (specifier.RequestEndPoint.Application.Id.Equals(ApplicationId.Any.Id))
            {
                enrollmentResolver = new EnrollmentResolver(new EnrollmentStorage());
                endPoints = new List<EndPoint>(enrollmentResolver.GetApplications(specifier.RequestEndPoint.Platform, specifier.Topic));

                if (endPoints.Count < 1)
                {
                    throw new TopicNotResolvedException(string.Format("Unable to resolve endpoint for Topic {0} ; Platform {1}", specifier.Topic.Tag, specifier.RequestEndPoint.Platform.Id));
                }

                message.Header.DestinationAddress.Server = endPoints[0].Platform.Id;
                message.Header.DestinationAddress.Application = endPoints[0].Application.Id;
            }

            message.Body = Serializer.Serialize(specifier);

            return message;
        }

        /// <summary>
        /// The create management message.
        /// </summary>
        /// <param name="taskNamePostfix">
        /// The task name postfix.
        /// </param>
        /// <param name="requestSpecifier">
        /// The request specifier.
        /// </param>
        /// <returns>
        /// The <see cref="IMessage"/>.
        /// </returns>
        private static IMessage CreateManagementMessage(string taskNamePostfix, RequestSpecifier<TTopicData> requestSpecifier)
        {
            return new Message
            {
                Header = new MessageHeader
                {
                    Task = requestSpecifier.Topic.Tag + taskNamePostfix,
                    Type = MessageType.Immediate,
                    SourceAddress = new Address { Server = requestSpecifier.ResponseEndPoint.Platform.Id, Application = requestSpecifier.ResponseEndPoint.Application.Id },
                    DestinationAddress = new Address { Server = requestSpecifier.RequestEndPoint.Platform.Id, Application = requestSpecifier.RequestEndPoint.Application.Id }
                },
                Body = Serializer.Serialize(requestSpecifier.Id)
            };
        }

        /// <summary>
        /// The send begin request.
        /// </summary>
        /// <param name="specifier">
        /// The specifier.
        /// </param>
        private void SendBeginRequest(RequestSpecifier<TTopicData> specifier)
        {
            IMessage message = CreateBeginRequestMessage(specifier);
            // The header needs an id before sending, because that id is the key that later maps a
            // delivery failure back to its request.
            message.Header.EnsureIdExist();

            // The message is sent before the id mapping is added and the timeout starts. A
            // delivery report for this message that arrives before the lock below is taken finds
            // no mapping and is only logged.
            this.MessageBroker.Send(message);

            lock (this._syncObject)
            {
                // Dictionary.Add throws if the same message id is recorded twice.
                this._messageIdToSpecifierIdMap.Add(message.Header.Id, specifier.Id);

                ItemDelivery<AsyncResult<TTopicData, TTopicResult>> requestDelivery =
                    this._requestDeliveries.Single(rd => rd.Item.RequestSpecifier.Id.Id == specifier.Id.Id);

                // The timeout clock starts only after the send returns, so the time spent sending
                // is not counted against DeliveryTimeout.
                requestDelivery.Start(specifier.DeliveryTimeout);
            }
        }

        /// <summary>
        /// The send management request.
        /// </summary>
        /// <param name="operationId">
        /// The operation id.
        /// </param>
        /// <param name="taskNamePostfix">
        /// The task name postfix.
        /// </param>
        private void SendManagementRequest(string taskNamePostfix, RequestId operationId)
        {
            IMessage message = CreateManagementMessage(taskNamePostfix, this.GetAsyncResult(operationId).RequestSpecifier);
            this.MessageBroker.Send(message);
        }

        /// <summary>
        /// The handle request state changed.
        /// </summary>
        /// <param name="state">
        /// The state.
        /// </param>
        private void HandleRequestStateChanged(AsyncOperationState state)
        {
            AsyncResult<TTopicData, TTopicResult> result = this.GetAsyncResult(state.OperationId);

            if (result == null)
            {
                Log.Error("On state changed. Request {0} was not found in the sended requests", state.OperationId);
                return;
            }

            result.SetState(state);
        }

        /// <summary>
        /// The handle request result.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="exception">
        /// The exception.
        /// </param>
        private void HandleRequestResult(RequestResult<TTopicResult> result, Exception exception = null)
        {
            this.CompleteAsyncResult(result.Id, result, exception);
        }

        /// <summary>
        /// The complete async result.
        /// </summary>
        /// <param name="requestId">
        /// The request id.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="exception">
        /// The exception.
        /// </param>
        private void CompleteAsyncResult(RequestId requestId, RequestResult<TTopicResult> result, Exception exception)
        {
            // The message-id mapping is removed first, so a late delivery report for a request
            // that has already completed finds no entry and is only logged. Only the first mapping
            // whose request id matches is removed on each call.
            lock (this._syncObject)
            {
                if (this._messageIdToSpecifierIdMap.Any(kvp => kvp.Value.Id.Cmp(requestId.Id)))
                {
                    KeyValuePair<string, RequestId> element = this._messageIdToSpecifierIdMap.Single(kvp => kvp.Value.Id.Cmp(requestId.Id));
                    this._messageIdToSpecifierIdMap.Remove(element.Key);
                }

                ItemDelivery<AsyncResult<TTopicData, TTopicResult>> completedDelivery =
                    this._requestDeliveries.SingleOrDefault(rd => rd.Item.RequestSpecifier.Id.Id == requestId.Id);

                if (completedDelivery != null)
                {
                    this._requestDeliveries[this._requestDeliveries.IndexOf(completedDelivery)] =
                        new ItemDelivery<AsyncResult<TTopicData, TTopicResult>>(completedDelivery.Item);
                }
            }

            // The delivery entry is kept in _requestDeliveries, with no timeout running, so that
            // EndRequest can still find it; EndRequest removes it.
            AsyncResult<TTopicData, TTopicResult> asyncResult = this.GetAsyncResult(requestId);

            if (asyncResult == null)
            {
                Log.Error("On request complete. Request {0} was not found in the sended requests", requestId);
                return;
            }

            // The asyncResult is completed outside the lock, so completion callbacks never run
            // while _syncObject is held.
            asyncResult.Complete(result, exception, false);
        }

        /// <summary>
        /// The check async result.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// The <see cref="AsyncResult"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// </exception>
        private AsyncResult<TTopicData, TTopicResult> CheckAsyncResult(IAsyncOperation result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            var asyncResult = result as AsyncResult<TTopicData, TTopicResult>;

            if (asyncResult == null)
            {
                throw new InvalidOperationException("The passed IAsyncResult object is not supported");
            }

            // The operation must still be registered with this sender. Once it has been ended,
            // it is rejected.
            if (this.GetAsyncResult(asyncResult.RequestSpecifier.Id) == null)
            {
                throw new InvalidOperationException("The passed IAsyncResult object is not found in active requests");
            }

            return asyncResult;
        }

        /// <summary>
        /// The save async result.
        /// </summary>
        /// <param name="ar">
        /// The ar.
        /// </param>
        private void SaveAsyncResult(AsyncResult<TTopicData, TTopicResult> ar)
        {
            lock (this._syncObject)
            {
                this._requestDeliveries.Add(new ItemDelivery<AsyncResult<TTopicData, TTopicResult>>(ar));
            }
        }

        /// <summary>
        /// The get async result.
        /// </summary>
        /// <param name="requestId">
        /// The request id.
        /// </param>
        /// <returns>
        /// The <see cref="AsyncResult"/>.
        /// </returns>
        private AsyncResult<TTopicData, TTopicResult> GetAsyncResult(RequestId requestId)
        {
            AsyncResult<TTopicData, TTopicResult> asyncResult = null;

            lock (this._syncObject)
            {
                ItemDelivery<AsyncResult<TTopicData, TTopicResult>> requestDelivery =
                    this._requestDeliveries.SingleOrDefault(rd => rd.Item.RequestSpecifier.Id.Id == requestId.Id);

                if (requestDelivery != null)
                {
                    asyncResult = requestDelivery.Item;
                }
            }

            return asyncResult;
        }

        /// <summary>
        /// The delete async result.
        /// </summary>
        /// <param name="requestId">
        /// The request id.
        /// </param>
        private void DeleteAsyncResult(RequestId requestId)
        {
            lock (this._syncObject)
            {
                ItemDelivery<AsyncResult<TTopicData, TTopicResult>> requestDelivery =
                    this._requestDeliveries.SingleOrDefault(rd => rd.Item.RequestSpecifier.Id.Id == requestId.Id);

                if (requestDelivery == null)
                {
                    // Reaching this point means the entry was already removed by an earlier
                    // EndRequest.
                    throw new ArgumentException(string.Format("The specified async result ({0}) is not found", requestId));
                }

                this._requestDeliveries.Remove(requestDelivery);
            }
        }

        /// <summary>
        /// The track request timeouts until disposed.
        /// </summary>
        private void TrackRequestTimeoutsUntilDisposed()
        {
            // Polls once per DeliveriesTrackingDelayMilliseconds (1000 ms), so a request may
            // complete with a timeout up to about one second after its delivery timeout expires.
            // The loop ends only when the next pass sees _isDisposed set, so disposal can take up
            // to one polling interval to stop this thread.
            while (true)
            {
                List<ItemDelivery<AsyncResult<TTopicData, TTopicResult>>> expiredDeliveries;

                lock (this._syncObject)
                {
                    if (this._isDisposed)
                    {
                        break;
                    }

                    // Under the lock, expired deliveries are copied and replaced by entries with
                    // no timeout running; they are completed outside it, so the callbacks raised
                    // by Complete never run while _syncObject is held. The entries stay so that a
                    // later EndRequest on a timed-out operation can still find them.
                    expiredDeliveries =
                        this._requestDeliveries.Where(md => md.IsTimeoutExpired).ToList();

                    foreach (ItemDelivery<AsyncResult<TTopicData, TTopicResult>> md in expiredDeliveries)
                    {
                        this._requestDeliveries[this._requestDeliveries.IndexOf(md)] =
                            new ItemDelivery<AsyncResult<TTopicData, TTopicResult>>(md.Item);
                    }
                }

                // Each expired request is completed with a TimeoutException and no result, the
                // same outcome a failed delivery report produces in HandleMessageDelivery.
                foreach (ItemDelivery<AsyncResult<TTopicData, TTopicResult>> md in expiredDeliveries)
                {
                    Log.Warn("Request timeout expired. request ID: {0}", md.Item.RequestSpecifier.Id);

                    this.CompleteAsyncResult(
                        md.Item.RequestSpecifier.Id,
                        null,
                        new TimeoutException("The request was not delivered in the specified amount of time"));
                }

                Thread.Sleep(DeliveriesTrackingDelayMilliseconds);
            }
        }
        #endregion
    }
}
