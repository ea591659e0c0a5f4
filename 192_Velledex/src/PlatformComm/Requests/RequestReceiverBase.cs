/*
 * Serves as the base for components that receive requests over platform messaging, keep the
 * in-flight request specifiers and answer them. HandleMessage decodes a begin message into a
 * RequestSpecifier, stores it and hands it to ProcessRequest. Pause, cancel and resume commands
 * carry only a RequestId and are routed to the matching stored specifier. Derived classes reply
 * through SendResponse or SendException, which build an end-request response to the specifier's
 * response end point and then drop the specifier, or report progress through NotifyStateChanged.
 * Supported topics are published on construction and unpublished on disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Enrollment.Local.DataProviders;
using Velledex.PlatformComm.Enrollment.Local.Management;
using Velledex.PlatformComm.Enrollment.Local.Storage;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Requests
{
    public abstract class RequestReceiverBase<TTopicData, TTopicResult> : RequestHandlerBase
    {
        /// <summary>
        /// Decides, at publish and unpublish time, whether topics go through an enrollment request
        /// sender or straight to local enrollment storage.
        /// </summary>
        private readonly bool _launchPlatComm;

        /// <summary>
        /// Holds the specifiers of requests that have begun and not yet been answered. All access
        /// happens under a lock on this list, and SaveSpecifier keeps at most one entry per Id.Id.
        /// </summary>
        private readonly List<RequestSpecifier<TTopicData>> _requestSpecifiers = new List<RequestSpecifier<TTopicData>>();

        protected RequestReceiverBase(EndPoint localEndPoint, IEnumerable<Topic<string>> supportedTopics, bool launchPlatComm = true, bool autoStart = true)
            : base(localEndPoint, supportedTopics, launchPlatComm, autoStart)
        {
            _launchPlatComm = launchPlatComm;

            // Runs after the base constructor, so LocalEndPoint and SupportedTopics from the base
            // are already set when topics are published.
            PublishTopics();
        }


        /// <summary>
        /// Called after the specifier is stored. A reply made later through SendResponse or
        /// SendException removes the specifier.
        /// </summary>
        protected abstract void ProcessRequest(RequestSpecifier<TTopicData> requestSpecifier);
        protected abstract void ProcessCancellation(RequestSpecifier<TTopicData> requestSpecifier);
        protected abstract void ProcessPausing(RequestSpecifier<TTopicData> requestSpecifier);
        protected abstract void ProcessResuming(RequestSpecifier<TTopicData> requestSpecifier);


        /// <summary>
        /// Anything other than a begin Request or a pause, cancel or resume Command is only logged.
        /// </summary>
        protected internal override void HandleMessage(IMessage message)
        {
            if (message.Header.Type == MessageType.Request && message.Header.Task.EndsWith("_REQUEST_BEGIN"))
            {
                // The body is read as a serialized string. A body that deserializes to null is
                // logged and dropped without a reply.
                RequestSpecifier<TTopicData> requestSpecifier = (RequestSpecifier<TTopicData>)Serializer.Deserialize(message.Body as string, typeof(RequestSpecifier<TTopicData>));
                if (requestSpecifier == null)
                {
                    Log.Error("Message ({0}) {1} body type must be RequestSpecifier", message.Header.Id, message.Header.Task);
                    return;
                }

                // Stored before processing, so that SendResponse, SendException, or a pause,
                // cancel or resume command arriving meanwhile can find it. A duplicate Id makes
                // this throw outside the try below, so the exception reaches the caller.
                SaveSpecifier(requestSpecifier);
                
                try
                {
                    ProcessRequest(requestSpecifier);
                }
                catch (Exception e)
                {
                    // A failing handler is turned into an exception reply, so the requester still
                    // receives an end-request message for it.
                    Log.Warn("Message ({0}) {1}. An exception is occurred during the request handling: {2}", message.Header.Id, message.Header.Task, e);

                    SendException(requestSpecifier.Id, e);
                }
            }
            else if (message.Header.Type == MessageType.Command)
            {
                // The three command branches differ only in the hook they call. A command whose
                // RequestId matches no stored specifier, for example one already answered, is
                // ignored without logging.
                if (message.Header.Task.EndsWith("_REQUEST_PAUSE"))
                {
                    RequestId requestId = (RequestId)Serializer.Deserialize(message.Body as string, typeof(RequestId));
                    if (requestId == null)
                    {
                        Log.Error("Message ({0}) {1} body type must be RequestId", message.Header.Id, message.Header.Task);
                        return;
                    }

                    RequestSpecifier<TTopicData> specifier = GetSpecifier(requestId);
                    if (specifier != null)
                        ProcessPausing(specifier);
                }
                else if (message.Header.Task.EndsWith("_REQUEST_CANCEL"))
                {
                    RequestId requestId = (RequestId)Serializer.Deserialize(message.Body as string, typeof(RequestId));
                    if (requestId == null)
                    {
                        Log.Error("Message ({0}) {1} body type must be RequestId", message.Header.Id, message.Header.Task);
                        return;
                    }

                    RequestSpecifier<TTopicData> specifier = GetSpecifier(requestId);
                    if (specifier != null)
                        ProcessCancellation(specifier);
                }
                else if (message.Header.Task.EndsWith("_REQUEST_RESUME"))
                {
                    RequestId requestId = (RequestId)Serializer.Deserialize(message.Body as string, typeof(RequestId));
                    if (requestId == null)
                    {
                        Log.Error("Message ({0}) {1} body type must be RequestId", message.Header.Id, message.Header.Task);
                        return;
                    }

                    RequestSpecifier<TTopicData> specifier = GetSpecifier(requestId);
                    if (specifier != null)
                        ProcessResuming(specifier);
                }
                else
                {
                    Log.Error("Message ({0}) {1} is not supported or has a wrong data", message.Header.Id, message.Header.Task);
                }
            }
            else
            {
                Log.Error("Message ({0}) {1} is not supported or has a wrong data", message.Header.Id, message.Header.Task);
            }
        }

        /// <summary>
        /// Delivery results for sent messages are ignored.
        /// </summary>
        protected internal override void HandleMessageDelivery(string messageId, MessageDeliveryResult deliveryResult)
        {
            
        }

        protected internal override bool IsMessageTaskSupported(IMessage message)
        {
            // The end and state-changed tasks this class sends are not in the accepted list.
            return IsMessageTaskSupported(message, new List<string> { "_REQUEST_BEGIN", "_REQUEST_PAUSE", "_REQUEST_CANCEL", "_REQUEST_RESUME" });
        }

        /// <summary>
        /// The specifier is looked up before it is deleted, because the result takes its topic,
        /// response end point and delivery settings into the outgoing header. Once it is deleted,
        /// pause, cancel and resume commands for the request are ignored.
        /// </summary>
        protected void SendResponse(RequestId requestId, Status status, TopicData<TTopicResult> data)
        {
            EnsurePlatCommRunning();

            RequestResult<TTopicResult> requestResult = new RequestResult<TTopicResult>(GetSpecifier(requestId), status, data);
            IMessage message = this.CreateEndRequestMessage(requestResult);
            MessageBroker.Send(message);

            DeleteSpecifier(requestId);
        }

        protected void SendException(RequestId requestId, Exception exception)
        {
            EnsurePlatCommRunning();

            // A failed Status and the exception itself form the result body.
            RequestResult<Exception> requestResult = new RequestResult<Exception>(GetSpecifier(requestId), new Status(false), new TopicData<Exception>(exception));
            IMessage message = this.CreateEndRequestMessage(requestResult);
            // The flags carry the exception's full type name alongside the serialized body.
            message.HasException = true;
            message.ExceptionTypeName = exception.GetType().FullName;
            MessageBroker.Send(message);

            DeleteSpecifier(requestId);
        }

        /// <summary>
        /// Reports progress for a request that is still held. state.OperationId must name a stored
        /// specifier, or this throws InvalidOperationException. The specifier is not removed.
        /// </summary>
        protected void NotifyStateChanged(AsyncOperationState state)
        {
            EnsurePlatCommRunning();

            RequestSpecifier<TTopicData> specifier = GetSpecifier(state.OperationId);
            if (specifier == null)
                throw new InvalidOperationException(string.Format("Unable to find a specifier with operation {0}", state.OperationId));

            IMessage message = CreateRequestStatusChangedMessage(specifier, state);

            MessageBroker.Send(message);
        }


        protected internal override void DisposeInternal()
        {
            base.DisposeInternal();

            // Runs after base disposal and uses the same route that published the topics.
            UnpublishTopics();
        }


        private void SaveSpecifier(RequestSpecifier<TTopicData> requestSpecifier)
        {
            lock (_requestSpecifiers)
            {
                // Calls GetSpecifier while already holding the lock. C# locks are re-entrant for
                // the same thread, so this does not block.
                if (GetSpecifier(requestSpecifier.Id) != null)
                    throw new ArgumentException(string.Format("The request specifier {0} already existst in specifiers", requestSpecifier.Id));

                _requestSpecifiers.Add(requestSpecifier);
            }
        }

        private RequestSpecifier<TTopicData> GetSpecifier(RequestId requestId)
        {
            RequestSpecifier<TTopicData> specifier;

            lock (_requestSpecifiers)
            {
                // Matches on the inner Id value rather than on RequestId reference equality, and
                // returns null when absent.
                specifier = _requestSpecifiers.SingleOrDefault(s => s.Id.Id == requestId.Id);
            }

            return specifier;
        }

        private void DeleteSpecifier(RequestId requestId)
        {
            lock (_requestSpecifiers)
            {
                // When nothing matches, Remove receives null and the list is unchanged.
                RequestSpecifier<TTopicData> specifier = _requestSpecifiers.SingleOrDefault(s => s.Id.Id == requestId.Id);
                _requestSpecifiers.Remove(specifier);
            }
        }

        /// <summary>
        /// Builds a Response whose task is the topic tag plus _REQUEST_END, so tag "PRINT" gives
        /// "PRINT_REQUEST_END". It is sent from the local platform and application to the
        /// requester's response end point. Connection type, timeout and delivery type come from the
        /// request. Only Remote verification carries over, and any other value becomes None.
        /// </summary>
        private IMessage CreateEndRequestMessage<TResult>(RequestResult<TResult> requestResult)
        {
            Message message = new Message();

            message.Header = new MessageHeader
            {
                Task = requestResult.Topic.Tag + "_REQUEST_END",
                Type = MessageType.Response,

                SourceAddress = new Address
                {
                    Server = LocalEndPoint.Platform.Id,
                    Application = LocalEndPoint.Application.Id
                },
                DestinationAddress = new Address
                {
                    Server = requestResult.ResponseEndPoint.Platform.Id,
                    Application = requestResult.ResponseEndPoint.Application.Id
                },

                ConnectionType = SelectConnectionType(requestResult.ConnectionType),
                MessageDeliveryTimeout = requestResult.DeliveryTimeout,
                DeliveryType = ConvertToMessageDeliveryType(requestResult.DeliveryType),
                VerificationType = requestResult.VerificationType == RequestDeliveryVerificationType.Remote ?
                    MessageDeliveryVerificationType.Remote : MessageDeliveryVerificationType.None
            };

            message.Body = Serializer.Serialize(requestResult);

            return message;
        }

        /// <summary>
        /// Unlike the end message, this one always uses Repeat delivery and sets no connection type
        /// or timeout. Its body is the serialized state rather than a result.
        /// </summary>
        private IMessage CreateRequestStatusChangedMessage(RequestSpecifier<TTopicData> requestSpecifier, AsyncOperationState state)
        {
            Message message = new Message();

            message.Header = new MessageHeader
            {
                Task = requestSpecifier.Topic.Tag + "_REQUEST_STATE_CHANGED",
                Type = MessageType.Response,
                VerificationType = requestSpecifier.VerificationType == RequestDeliveryVerificationType.Remote
                    ? MessageDeliveryVerificationType.Remote
                    : MessageDeliveryVerificationType.None,

                SourceAddress = new Address
                {
                    Server = LocalEndPoint.Platform.Id,
                    Application = LocalEndPoint.Application.Id
                },
                DestinationAddress = new Address
                {
                    Server = requestSpecifier.ResponseEndPoint.Platform.Id,
                    Application = requestSpecifier.ResponseEndPoint.Application.Id
                },

                DeliveryType = MessageDeliveryType.Repeat
            };

            message.Body = Serializer.Serialize(state);

            return message;
        }

        /// <summary>
        /// With PlatComm launched and not on Windows CE, topics go through a temporary
        /// EnrollmentRequestSender named after the local application id, and failures are only
        /// logged. Otherwise they are written to a new EnrollmentStorage directly, and any
        /// exception propagates out of the constructor.
        /// </summary>
        private void PublishTopics()
        {
            if (_launchPlatComm && Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                try
                {
                    using (EnrollmentRequestSender localEnrollmentRequestSender = new EnrollmentRequestSender(false, "ENROLLMENT_REQUEST_SENDER" + "_" + LocalEndPoint.Application.Id))
                    {
                        SupportedTopics supportedTopics = new SupportedTopics(localEnrollmentRequestSender);
                        supportedTopics.Publish(LocalEndPoint.Application, SupportedTopics);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("An exception is occurred during the topics publishing: {0}", e);
                }
            }
            else
            {
                IEnrollmentStorage storage = new EnrollmentStorage();
                SupportedTopics supportedTopics = new SupportedTopics(storage);
                supportedTopics.Publish(LocalEndPoint.Application, SupportedTopics);
            }
        }

        /// <summary>
        /// Mirrors PublishTopics using Unpublish. In the storage branch, exceptions reach the
        /// caller of DisposeInternal.
        /// </summary>
        private void UnpublishTopics()
        {
            if (_launchPlatComm && Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                try
                {
                    using (EnrollmentRequestSender localEnrollmentRequestSender = new EnrollmentRequestSender(false, "ENROLLMENT_REQUEST_SENDER" + "_" + LocalEndPoint.Application.Id))
                    {
                        SupportedTopics supportedTopics = new SupportedTopics(localEnrollmentRequestSender);
                        supportedTopics.Unpublish(LocalEndPoint.Application, SupportedTopics);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("An exception is occurred during the topics unpublishing: {0}", e);
                }
            }
            else
            {
                IEnrollmentStorage storage = new EnrollmentStorage();
                SupportedTopics supportedTopics = new SupportedTopics(storage);
                supportedTopics.Unpublish(LocalEndPoint.Application, SupportedTopics);
            }
        }
    }
}
