/*
 * Serves large data items from a storage to remote requesters over a message broker. Start
 * registers OnMessageReceived under the application name. Each incoming message is deduplicated by
 * header id and handed to a thread-pool worker. The worker checks that it is a request, addresses
 * a response to the request's callback address and fills the body by task: the data id list, one
 * item's descriptor, or a block of data. Failures are not thrown back but sent as responses with
 * HasException set. Data replies count against a shared byte budget until sent, and requests that
 * find the budget exceeded get a ServerBusyException reply.
 */
using System;
using System.Text;
using System.Threading;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server
{
    /// <summary>
    /// Large data transer server
    /// </summary>
    public class LargeDataTransferServer : ILargeDataTransferServer, IDisposable
    {
        /// <summary>
        /// Task names matched against Header.Task in HandleMessage; any other task gets an
        /// InvalidOperationException reply.
        /// </summary>
        private const string TaskDataIds = "DataIds";
        private const string TaskDataDescriptor = "DataDescriptor";
        private const string TaskData = "Data";

        private readonly string _applicationName;
        private readonly IServerStorage _storage;
        private readonly int _maxTotalBufferSize;
        /// <summary>
        /// Bytes held by Data replies that have been built but not yet sent. It is raised in
        /// GuardedFillGetDataResponseMessageBody and lowered in HandleMessage's finally block, both
        /// through Interlocked.
        /// </summary>
        private int _currentTotalBufferSize;

        /// <summary>
        /// Serializes the check, build and increase steps for Data requests, so two requests cannot
        /// both pass the budget check before either is counted.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly ILog _log = LogManager.Logger;
        private readonly string _platformName = PlatformManager.LocalPlatformName;
        /// <summary>
        /// Ids of messages queued or being handled; an id is removed only through
        /// MarkMessageAsProcessed.
        /// </summary>
        private readonly SafetyCollection<string> _processingIds = new SafetyCollection<string>();
       
        private IMessageBroker _messageBroker;
        private bool _isWorking;


        /// <summary>
        /// Initializes a new instance of the <see cref="LargeDataTransferServer"/> class.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="storage">The storage.</param>
        /// <param name="messageBroker">The message broker</param>
        /// <param name="maxTotalBufferSize">The maximum total buffer size in bytes</param>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public LargeDataTransferServer(string serverName, IServerStorage storage, IMessageBroker messageBroker, int maxTotalBufferSize)
        {
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName");
            }

            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }

            if (maxTotalBufferSize < 0)
            {
                throw new ArgumentOutOfRangeException("maxTotalBufferSize", "The max total buffer size must not be negative");
            }

            _applicationName = serverName;
            _storage = storage;
            _maxTotalBufferSize = maxTotalBufferSize;

            _messageBroker = messageBroker;

            _log.Trace("LargeDataTransfer server {0}:{1} has been instantiated", _platformName, _applicationName);
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        /// <returns>True if the operation is executed successfully</returns>
        public bool Start()
        {
            if (!_isWorking)
            {
                _isWorking = true;
                if (_messageBroker == null)
                {
                    // The broker is resolved here only when the constructor received null, so a
                    // broker passed in always takes precedence.
                    _messageBroker = MessageBrokerBootstrapper.Resolve(_applicationName);
                }
                _messageBroker.RegisterForMessageReceiving(_applicationName, OnMessageReceived);
                _log.Trace("LargeDataTransfer server {0}:{1} has been started", _platformName, _applicationName);
                return true;
            }
            
            _log.Warn("LargeDataTransfer server {0}:{1} is already started", _platformName, _applicationName);
            return false;
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        /// <returns>True if the operation is executed successfully</returns>
        public bool Stop()
        {
            if (_isWorking)
            {
                _isWorking = false;
                // Unregisters by application name, the same key Start registered under.
                _messageBroker.UnregisterForMessageReceiving(_applicationName);
                _log.Trace("LargeDataTransfer server {0}:{1} has been stoped", _platformName, _applicationName);
                return true;
            }

            _log.Warn("LargeDataTransfer server {0}:{1} is already stoped", _platformName, _applicationName);
            return false;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (_isWorking)
            {
                Stop();
            }
            if (_storage != null)
            {
                // The storage is disposed with the server, so it must not be shared with anything
                // that outlives this instance.
                _storage.Dispose();
            }
            _log.Trace("LargeDataTransfer server {0}:{1} has been disposed", _platformName, _applicationName);
        }

        private void OnMessageReceived(IMessage message)
        {
            _log.Trace("Request {0}", message.Header);

            // The outer lock makes Contains followed by Add one step; the collection's own lock
            // covers only single calls, and two threads could otherwise both add the same id.
            lock (_processingIds)
            {
                if (_processingIds.Contains(message.Header.Id))
                {
                    return;
                }
                _processingIds.Add(message.Header.Id);
            }
            
            // Returns at once; the broker's receive callback does no storage or serialization
            // work.
            HandleMessageAsync(message);
        }

        private void HandleMessageAsync(IMessage message)
        {
            ThreadPool.QueueUserWorkItem(HandleMessage, message);
        }

        private void HandleMessage(object parameter)
        {
            var message = (IMessage)parameter;

            if (message.Header.Type != MessageType.Request)
            {
                _log.Error("The recieved message type is {0} expected type is {1}", message.Header.Type, MessageType.Request);
                // Non-requests get no response, but their id is released so the same id can be
                // handled again.
                MarkMessageAsProcessed(message);
                return;
            }

            var response = new Message();
            // With no usable callback address there is nowhere to reply, so the message is dropped
            // after its id is released.
            if (!FillResponseMessageHeader(message, response))
            {
                MarkMessageAsProcessed(message);
                return;
            }

            var isBufferIncreasingIsNeeded = false;
            var size = 0;

            try
            {
                switch (message.Header.Task)
                {
                    case TaskDataIds:
                        FillGetDataIdsResponseMessageBody(message, response);
                        break;

                    case TaskDataDescriptor:
                        FillGetDataDescriptorResponseMessageBody(message, response);
                        break;

                    case TaskData:
                        size = GuardedFillGetDataResponseMessageBody(message, response);
                        isBufferIncreasingIsNeeded = true;
                        break;

                    default:
                        var exception = new InvalidOperationException(string.Format("Unsupported task {0}", message.Header.Task));
                        FillMessageByException(response, exception, message.Header.Id);
                        _log.Error("Unsupported message task {0}", message.Header.Task);
                        break;
                }

                // When the send fails, the id stays in _processingIds, so later messages with the
                // same id are ignored by OnMessageReceived.
                if (SendResponse(response))
                {
                    MarkMessageAsProcessed(message);
                }
            }
            finally
            {
                // Runs even if an exception escapes the switch or send, so bytes counted for a
                // Data reply are always returned to the budget.
                if (isBufferIncreasingIsNeeded)
                {
                    DecreaseCurrentTotalBufferSize(size);
                }
            }
        }

        private void IncreaseCurrentTotalBufferSize(int size)
        {
            Interlocked.Add(ref _currentTotalBufferSize, size);
        }

        private void DecreaseCurrentTotalBufferSize(int size)
        {
            Interlocked.Add(ref _currentTotalBufferSize, -size);
        }

        /// <summary>
        /// Returns the size to subtract after sending. It is 0 when parsing fails or the server is
        /// busy, since nothing was counted then.
        /// </summary>
        private int GuardedFillGetDataResponseMessageBody(IMessage message, Message response)
        {
            var result = 0;
            var parameters = FillDataRequestParameters(message, response);
            if (parameters == null)
            {
                return result;
            }

            lock (_syncRoot)
            {
                // The test uses the total before this reply is added, so one reply may push the
                // total past the limit. With a limit of 1000, a current total of 900 and a
                // 500-byte reply, the request passes and the total becomes 1400. Later requests
                // get ServerBusy until that reply is sent and the total drops back to 900.
                if (_maxTotalBufferSize > 0 && _currentTotalBufferSize > _maxTotalBufferSize)
                {
                    FillMessageByException(response, new ServerBusyException(parameters), parameters.DataId);
                    return result;
                }

                // Storage reads happen inside the lock, so Data replies are built one at a time.
                result = FillGetDataResponseMessageBody(response, parameters);
                
                IncreaseCurrentTotalBufferSize(result);

                // A zero limit disables the check; returning 0 makes the caller subtract nothing.
                if (_maxTotalBufferSize == 0)
                {
                    result = 0;
                }
            }

            return result;
        }


        /// <summary>
        /// The type name and flag are set before serializing, so even when serialization fails the
        /// response is still marked as an exception. In that case the body keeps whatever it held
        /// before.
        /// </summary>
        private void FillMessageByException(IMessage message, Exception e, string dataId)
        {
            message.HasException = true;
            message.ExceptionTypeName = e.GetType().ToString();
            try
            {
                message.Body = Serializer.Serialize(new ExceptionDescriptor() { DataId = dataId, Exception = e });
            }
            catch
            {
                _log.Error("Unable to serialize exeption {0}", e);
            }
        }

        private void MarkMessageAsProcessed(IMessage message)
        {
            lock (_processingIds)
            {
                _processingIds.Remove(message.Header.Id);
            }
            _log.Trace("Message {0} is handled", message.Header.Id);
        }

        private bool FillResponseMessageHeader(IMessage message, Message response)
        {
            var result = true;

            response.Header.Type = MessageType.Response;
            // Requesters match the response to their request through CorrelationId, which is set
            // to the request id.
            response.Header.CorrelationId = message.Header.Id;
            response.Header.Task = message.Header.Task;
            response.Header.VerificationType = message.Header.VerificationType;

            // Both parts are checked before returning, so a message missing both logs two errors.
            if (string.IsNullOrEmpty(message.Header.CallbackAddress.Server))
            {
                _log.Error("In recieved message callback address server name is null or empty");
                result = false;
            }

            if (string.IsNullOrEmpty(message.Header.CallbackAddress.Application))
            {
                _log.Error("In recieved message callback address application name is null or empty");
                result = false;
            }

            response.Header.DestinationAddress.Server = message.Header.CallbackAddress.Server;
            response.Header.DestinationAddress.Application = message.Header.CallbackAddress.Application;

            // Source and callback both name this server, so any follow-up from the requester comes
            // back to the same application.
            response.Header.SourceAddress.Server = _platformName;
            response.Header.SourceAddress.Application = _applicationName;

            response.Header.CallbackAddress.Server = _platformName;
            response.Header.CallbackAddress.Application = _applicationName;

            return result;
        }
            
        
        private void FillGetDataIdsResponseMessageBody(IMessage message, Message response)
        {
            string[] ids;

            try
            {
                ids = _storage.GetDataItems();
            }
            catch (Exception e)
            {
                _log.Error("Unable to retrieve data ids from the storage. Exception:{0}", e);
                FillMessageByException(response, e, message.Header.Id);
                return;
            }

            try
            {
                response.Body = Serializer.Serialize(ids);
            }
            catch (Exception e)
            {
                _log.Error("Unable to serialize data ids. Exception:{0}", e);
                FillMessageByException(response, e, message.Header.Id);
            }
        }

        private void FillGetDataDescriptorResponseMessageBody(IMessage message, Message response)
         {
            string id;

            try
            {
                // The descriptor request body is expected to already be the data id string; a
                // failed cast is reported using the body's ToString.
                id = (string)message.Body;
                _log.Trace("Request descriptor message data id:{0}", id);
            }
            catch (Exception e)
            {
                _log.Error("Unable to deserialize data id from the request message. Exception:{0}", e);
                FillMessageByException(response, e, message.Body.ToString());
                return;
            }

            DataDescriptor descriptor;

            try
            {
                descriptor = _storage.GetDataDescriptor(id);
                _log.Trace("Requested data descriptor: {0}", descriptor);
            }
            catch (Exception e)
            {
                _log.Error("Unable to retrieve data descriptor for id:{0}. Exception:{1}", id, e);
                FillMessageByException(response, e, id);
                return;
            }

            try
            {
                response.Body = Serializer.Serialize(descriptor);
            }
            catch (Exception e)
            {
                _log.Error("Unable to serialize data descriptor for id:{0}. Exception:{1}", id, e);
                FillMessageByException(response, e, id);
            }
        }
 

        /// <summary>
        /// Returns null on failure after writing the exception into the response, which is then
        /// sent as the reply.
        /// </summary>
        private DataRequestParameters FillDataRequestParameters(IMessage message, Message response)
        {
            DataRequestParameters parameters = null;
            try
            {
                parameters = Serializer.Deserialize<DataRequestParameters>((string)message.Body);
                _log.Trace("Request Data message parameters:{0}", parameters);
            }
            catch (Exception e)
            {
                _log.Error("Unable to deserialize request data parameters from the request message. Exception:{0}", e);
                FillMessageByException(response, e, message.Body == null ? null : message.Body.ToString());
            }

            return parameters;
        }


        private int FillGetDataResponseMessageBody(Message response, DataRequestParameters parameters)
        {
            var result = 0;
            byte[] dataBlock;

            try
            {
                dataBlock = _storage.GetData(parameters);
            }
            catch (Exception e)
            {
                _log.Error("Unable to retrieve data:{0} from the storage. Exception:{1}", parameters, e);
                FillMessageByException(response, e, parameters.DataId);
                return result;
            }

            try
            {
                // The preview part carries the data id, offset, and the id's UTF-16 bytes as
                // DataBlock; the real data follows it outside the serialized text.
                var previewData = new DataResponseParameters { DataId = parameters.DataId, DataBlock = Encoding.Unicode.GetBytes(parameters.DataId) , Offset = parameters.Offset};
                var previewDataText = Serializer.Serialize(previewData);
                // Encoding.ASCII turns characters outside ASCII into '?', so the header text must
                // stay ASCII to survive the round trip.
                var previewDataTextBuffer = Encoding.ASCII.GetBytes(previewDataText);


                // Layout: a 4-byte length of the header text in machine byte order, then the
                // header text, then the raw block. With a 120-byte header and a 1000-byte block,
                // the array is 4 + 120 + 1000 = 1124 bytes, and 1124 is returned.
                var data = new byte[4 + previewDataTextBuffer.Length + dataBlock.Length];
                Buffer.BlockCopy(BitConverter.GetBytes(previewDataTextBuffer.Length), 0, data, 0, 4);
                Buffer.BlockCopy(previewDataTextBuffer, 0, data, 4, previewDataTextBuffer.Length);
                Buffer.BlockCopy(dataBlock, 0, data, 4 + previewDataTextBuffer.Length, dataBlock.Length);
                response.Body = data;
                result = data.Length;
            }
            catch (Exception e)
            {
                _log.Error("Unable to serialize data {0}. Exception:{1}", parameters, e);
                FillMessageByException(response, e, parameters.DataId);
            }

            return result;
        }

        private bool SendResponse(Message message)
        {
            var result = true;

            try
            {
                // Any send exception is swallowed here and reported only through the false return,
                // which leaves the message id unreleased.
                _messageBroker.Send(message);

                _log.Trace("Response {0}", message.Header);
            }
            catch (Exception e)
            {
                _log.Error("Response send exception {0}", e);
                result = false;
            }
            return result;
        }
    }
}
