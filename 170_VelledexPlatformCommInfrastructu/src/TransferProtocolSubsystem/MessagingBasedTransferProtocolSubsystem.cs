/*
 * Requests data descriptors and data blocks from a remote server and application over a message
 * broker, and turns the responses into events. Each outgoing request gets the broker's message ID
 * with ':' and the target server appended, and response handling reads that server back from the
 * CorrelationId. ResumeEvents registers OnMessageReceived, which hands every message to the thread
 * pool. ProcessMessage then sends exception replies, descriptor responses and block responses to
 * their handlers by Task name and raises DataDescriptorAvailable, DataBlockAvailable or
 * TransferExceptionOccurred. Dispose unregisters the callback, and ResumeEvents throws after it.
 */
using System;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem
{
    public class MessagingBasedTransferProtocolSubsystem : ITransferProtocolSubsystem, ITransferProtocolEvents
    {
        /// <summary>
        /// These task names are written into outgoing requests and matched again against the Task
        /// of incoming responses to pick a handler.
        /// </summary>
        private const string DataDescriptorResponseTaskName = "DataDescriptor";
        private const string DataBlockResponseTaskName = "Data";
        /// <summary>
        /// Joins a broker message ID and a server name in request IDs; ExtractSourceServer splits
        /// on the same character.
        /// </summary>
        private const char IdSeparator = ':';

        private readonly ILog _log = LogManager.Logger;
        private readonly Infrastructure.Messaging.Common.IMessageBroker _messageBroker;
        private readonly string _localServer;
        private readonly string _localApplication;
        /// <summary>
        /// Guards Dispose and ResumeEvents; the request methods check _isDisposed without taking
        /// this lock.
        /// </summary>
        private readonly object _syncRoot = new object();

        private bool _isDisposed;

        public MessagingBasedTransferProtocolSubsystem(Infrastructure.Messaging.Common.IMessageBroker messageBroker, string localServer, string localApplication)
        {
            if (messageBroker == null)
            {
                _log.Error("The message broker is null");
                throw new ArgumentNullException("messageBroker");
            }

            if (string.IsNullOrEmpty(localServer))
            {
                _log.Error("The local server is null or empty");
                throw new ArgumentException("The local server cannot be empty", "localServer");
            }

            if (string.IsNullOrEmpty(localApplication))
            {
                _log.Error("The local application is null or empty");
                throw new ArgumentException("The local application cannot be empty", "localApplication");
            }

            _messageBroker = messageBroker;
            _localServer = localServer;
            _localApplication = localApplication;
        }

        /// <summary>
        /// The first call unregisters the local application from the broker; later calls find the
        /// flag set and do nothing.
        /// </summary>
        public void Dispose()
        {
            _log.Trace("Disposing the transfer protocol subsystem");

            lock (_syncRoot)
            {
                if (!_isDisposed)
                {
                    _messageBroker.UnregisterForMessageReceiving(_localApplication);
                    _isDisposed = true;
                    _log.Trace("The transfer protocol subsystem has been disposed");
                }
            }
        }

        /// <summary>
        /// No response can be handled before this runs, because OnMessageReceived is registered
        /// only here.
        /// </summary>
        public void ResumeEvents()
        {
            _log.Trace("Resuming receiving asynchronous events from the Messaging Infrastructure");

            lock (_syncRoot)
            {
                EnsureNotDisposed();
                _messageBroker.RegisterForMessageReceiving(_localApplication, OnMessageReceived);
            }

            _log.Trace("The asynchronous events have been resumed");
        }

        /// <summary>
        /// Sends a DataDescriptor request whose body is the raw dataId string, with replies
        /// directed back to this server and application through CallbackAddress.
        /// </summary>
        public void RequestDataDescriptor(string server, string app, string dataId, out string requestId, MessageDeliveryVerificationType messageDeliveryVerificationType)
        {
            _log.Trace("Requesting a data descriptor. Server: {0}; Data ID: {1}", server, dataId);

            EnsureNotDisposed();

            var header = new MessageHeader
                             {
                                 ConnectionType = Infrastructure.Messaging.Common.MessageDeliveryConnectionType.All,
                                 Task = DataDescriptorResponseTaskName,
                                 Type = MessageType.Request,
                                 DestinationAddress = new Infrastructure.Messaging.Common.Address { Server = server, Application = app },
                                 CallbackAddress = new Infrastructure.Messaging.Common.Address { Server = _localServer, Application = _localApplication },
                                 SourceAddress = new Infrastructure.Messaging.Common.Address { Server = _localServer, Application = _localApplication },
                                 VerificationType = messageDeliveryVerificationType
                             };

            var message = new Infrastructure.Messaging.Common.Message
                              {
                                  Header = header,
                                  Body = dataId
                              };

            message.Header.EnsureIdExist();
            // For example, broker ID "7f3" and server "srvA" become "7f3:srvA", which is returned
            // as requestId.
            message.Header.Id = message.Header.Id + IdSeparator + server;

            _messageBroker.Send(message);
            requestId = message.Header.Id;

            _log.Trace("A data descriptor has been requested. Request ID: {0}", requestId);
        }

        /// <summary>
        /// Same header and ID scheme as RequestDataDescriptor, but the body is a serialized
        /// DataRequestParameters carrying the data ID, start offset and length as Size.
        /// </summary>
        public void RequestDataBlock(string server, string app, string dataId, long offset, long length, out string requestId, MessageDeliveryVerificationType messageDeliveryVerificationType)
        {
            _log.Trace("Requesting a data block. Server: {0}; Data ID: {1}; Offset: {2}; Length: {3}", server, dataId, offset, length);

            EnsureNotDisposed();

            var header = new MessageHeader
                             {
                                 ConnectionType = Infrastructure.Messaging.Common.MessageDeliveryConnectionType.All,
                                 Task = DataBlockResponseTaskName,
                                 Type = MessageType.Request,
                                 DestinationAddress = new Infrastructure.Messaging.Common.Address { Server = server, Application = app },
                                 CallbackAddress = new Infrastructure.Messaging.Common.Address { Server = _localServer, Application = _localApplication },
                                 SourceAddress = new Infrastructure.Messaging.Common.Address { Server = _localServer, Application = _localApplication },
                                 VerificationType = messageDeliveryVerificationType
                             };

            var message = new Infrastructure.Messaging.Common.Message
                              {
                                  Header = header,
                                  Body = Velledex.Dragon.Utility.Serializer.Serialize(new DataRequestParameters { DataId = dataId, Offset = offset, Size = length })
                              };

            message.Header.EnsureIdExist();
            message.Header.Id = message.Header.Id + IdSeparator + server;

            _messageBroker.Send(message);
            requestId = message.Header.Id;

            _log.Trace("A data block has been requested. Request ID: {0}", requestId);
        }

        private void OnMessageReceived(Infrastructure.Messaging.Common.IMessage message)
        {
            _log.Trace("Message {0} has recieved", message.Header);
            // Queuing lets the broker callback return at once, so responses may be processed
            // concurrently and in any order.
            System.Threading.ThreadPool.QueueUserWorkItem(ProcessMessage, message);
        }

        private void ProcessMessage(object state)
        {
            // Counts ProcessMessage calls in progress and is decremented in the finally block even
            // when processing fails.
            NumberOfMessageProcessingThreads++;

            try
            {
            var message = (Infrastructure.Messaging.Common.IMessage)state;

            _log.Trace("Processing a message. ID: {0}", message.Header.Id);

            // Exception replies are handled before the type and task are examined, whatever Task
            // they carry.
            if (message.HasException)
            {
                ProcessExceptionResponse(message);

            }else
            {
                switch (message.Header.Type)
                {
                    case MessageType.Response:
                        switch (message.Header.Task)
                        {
                            case DataDescriptorResponseTaskName:
                                ProcessDataDescriptorResponse(message);
                                break;
                            case DataBlockResponseTaskName:
                                ProcessDataBlockResponse(message);
                                break;
                            default:
                                _log.Warn("Unsupported response task: {0}. Skipping the message", message.Header.Task);
                                break;
                        }
                        break;
                    case MessageType.Request:
                        // This subsystem only consumes responses; incoming requests are logged and
                        // dropped.
                        _log.Warn("Request tasks are not supported: {0}. Skipping the message", message.Header.Task);
                        break;
                    default:
                        _log.Warn("Unsupported message type: {0}. Skipping the message", message.Header.Type);
                        break;
                }
            }

            _log.Trace("The message has been processed");
            }
            catch (Exception ex)
            {
                // Any exception here, such as a failed cast or deserialization, is logged and not
                // rethrown, so it never leaves the thread-pool thread, where an unhandled
                // exception would end the .NET process.
                _log.Error("Failed to process a message: " + ex);
            }
            finally
            {
            NumberOfMessageProcessingThreads--;
            }
        }

        private void ProcessDataDescriptorResponse(Infrastructure.Messaging.Common.IMessage responseMessage)
        {
            _log.Trace("Processing a data descriptor response");

            // The descriptor body is a serialized string; its Id combined with the source server
            // becomes the event's DataId.
            var responseResult = Velledex.Dragon.Utility.Serializer.Deserialize<DataDescriptor>((string)responseMessage.Body);

            _log.Trace("Response result: {0}", responseResult);

            var sourceServer = ExtractSourceServer(responseMessage);

            var args = new DataDescriptorAvailableEventArgs(new DataId(responseResult.Id, sourceServer), responseResult, responseMessage.Header.Id, responseMessage.Header.CorrelationId);
            OnDataDescriptorAvailable(args);

            _log.Trace("The data descriptor response has been processed");
        }

        /// <summary>
        /// Uses the server suffix that the request methods appended when the CorrelationId splits
        /// into exactly two parts: "7f3:srvA" gives "srvA". With no separator, or with more than
        /// one, the response's SourceAddress.Server is used.
        /// </summary>
        private static string ExtractSourceServer(Infrastructure.Messaging.Common.IMessage responseMessage)
        {
            var sourceServer = responseMessage.Header.SourceAddress.Server;

            var elements = responseMessage.Header.CorrelationId.Split(IdSeparator);

            if (elements.Length == 2)
            {
                sourceServer = elements[1];
            }
            return sourceServer;
        }

        private void ProcessDataBlockResponse(Infrastructure.Messaging.Common.IMessage responseMessage)
        {
            _log.Trace("Processing a data block response");

            // Expected layout: a 4-byte header length, that many ASCII bytes of serialized
            // DataResponseParameters, then the raw data.
            var body = (byte[])responseMessage.Body;

            if (body == null || body.Length < 4)
            {
                _log.Warn("The data block response is too short. Skipping the message");
                return;
            }

            // BitConverter reads the length in the local machine's byte order.
            var dataIdLength = BitConverter.ToInt32(body, 0);

            // Rejects a negative length or one that runs past the body, so the reads below stay in
            // range.
            if (dataIdLength < 0 || dataIdLength > body.Length - 4)
            {
                _log.Warn("The data block response has an invalid header length: {0}. Skipping the message", dataIdLength);
                return;
            }

            var responseResultString = System.Text.Encoding.ASCII.GetString((byte[])responseMessage.Body, 4, dataIdLength);
            var responseResult = Velledex.Dragon.Utility.Serializer.Deserialize<DataResponseParameters>(responseResultString);
            // In the serialized header, DataBlock holds the data ID as UTF-16 bytes; it is decoded
            // here before DataBlock is replaced by the real data.
            responseResult.DataId = System.Text.Encoding.Unicode.GetString(responseResult.DataBlock, 0, responseResult.DataBlock.Length);
            // For a 110-byte body with header length 30, the data block is 110 - 4 - 30 = 76
            // bytes, copied from offset 34.
            responseResult.DataBlock = new byte[((byte[])responseMessage.Body).Length - 4 - dataIdLength];

            System.Buffer.BlockCopy((byte[])responseMessage.Body, 4 + dataIdLength, responseResult.DataBlock, 0, responseResult.DataBlock.Length);

            _log.Trace("Response result: {0}", responseResult);
            var sourceServer = ExtractSourceServer(responseMessage);

            var args = new DataBlockAvailableEventArgs(new DataId(responseResult.DataId, sourceServer), responseResult.Offset, responseResult.DataBlock, responseMessage.Header.Id, responseMessage.Header.CorrelationId);
            OnDataBlockAvailable(args);

            _log.Trace("The data block response has been processed");
        }
        
        /// <summary>
        /// The body is a serialized ExceptionDescriptor naming the failed data ID and the remote
        /// exception.
        /// </summary>
        private void ProcessExceptionResponse(Infrastructure.Messaging.Common.IMessage responseMessage)
        {
            _log.Trace("Processing a data descriptor response");

            var responseResult = Velledex.Dragon.Utility.Serializer.Deserialize<ExceptionDescriptor>((string)responseMessage.Body);

            _log.Trace("Exception Response result: {0}", responseResult.Exception.Message);

            var sourceServer = ExtractSourceServer(responseMessage);

            var args = new TransferExceptionEventArgs(new DataId(responseResult.DataId, sourceServer), responseResult.Exception, responseMessage.Header.Id, responseMessage.Header.CorrelationId);
            OnTransferExceptionOccurred(args);
            _log.Trace("The data descriptor response has been processed");
        }

        private void OnDataDescriptorAvailable(DataDescriptorAvailableEventArgs e)
        {
            // Handlers are read into a local first so that removal of the last handler between the
            // null check and the call cannot cause a null invocation.
            var eventHandler = DataDescriptorAvailable;

            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        private void OnDataBlockAvailable(DataBlockAvailableEventArgs e)
        {
            var eventHandler = DataBlockAvailable;

            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        private void OnTransferExceptionOccurred(TransferExceptionEventArgs e)
        {
            var eventHandler = TransferExceptionOccurred;

            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        private void EnsureNotDisposed()
        {
            if (_isDisposed)
            {
                _log.Error("The messaging subsystem has already been disposed");
                throw new System.ObjectDisposedException("MessagingBasedTransferProtocolSubsystem");
            }
        }

        /// <summary>
        /// All three events are raised on thread-pool threads from ProcessMessage, not on the
        /// broker's callback thread.
        /// </summary>
        public event EventHandler<DataDescriptorAvailableEventArgs> DataDescriptorAvailable;

        public event EventHandler<DataBlockAvailableEventArgs> DataBlockAvailable;

        public event EventHandler<TransferExceptionEventArgs> TransferExceptionOccurred;

        /// <summary>
        /// Number of ProcessMessage calls currently running, visible within the assembly.
        /// </summary>
        internal volatile int NumberOfMessageProcessingThreads;
    }
}
