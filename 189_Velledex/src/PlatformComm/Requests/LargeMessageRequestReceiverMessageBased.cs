/*
 * Receives requests for a large-message adapter and replies to them, reading the full request from
 * a local transfer file when a request arrives as a FILEBASED_MESSAGE marker. Incoming requests
 * are resolved, stored by id in _requestSpecifiers and passed to the adapter. The adapter's
 * replies come back through LargeMessageSendResponse or LargeMessageSendException, which use the
 * stored specifier and then remove it. A reply whose serialized size reaches
 * MaxMessageBasedDataSize is copied to the requesting platform's transfer location and answered
 * with an empty result. Trace logging marks each step of the reply path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Requests
{
    /// <summary>
    /// Represents a request receiver for request processing and replying.
    /// </summary>
    /// <typeparam name="TTopicData">Data type of the request</typeparam>
    /// <typeparam name="TTopicResult">Data type of the response</typeparam>
    public class LargeMessageRequestReceiverMessageBased<TTopicData, TTopicResult>
    : RequestReceiverBase<TTopicData, TTopicResult>
        where TTopicResult : new()
    {
        #region Fields        
        private readonly LargeMessageRequestReceiverAdapter<TTopicData, TTopicResult> _adapter;
        private readonly IConnectedPlatforms                                          _connectedPlatforms;
        private readonly List<RequestId>                                              _paused                  = new List<RequestId>();
        private readonly List<RequestId>                                              _canceled                = new List<RequestId>();
        /// <summary>
        /// Requests now in progress, at most one per Id.Id because SaveSpecifier rejects
        /// duplicates; the list is also the lock object for every access.
        /// </summary>
        private readonly List<RequestSpecifier<TTopicData>>                           _requestSpecifiers       = new List<RequestSpecifier<TTopicData>>();        
        #endregion

        #region .ctors
        /// <summary>
        /// The adapter receives every resolved request, and the connected-platform view locates a
        /// remote platform's transfer location for large replies.
        /// </summary>
        public LargeMessageRequestReceiverMessageBased(LargeMessageRequestReceiverAdapter<TTopicData, TTopicResult> adapter,
                                                       IConnectedPlatforms connectedPlatforms,
                                                       EndPoint localEndPoint,
                                                       IEnumerable<Topic<string>> topics,
                                                       bool launchPlatComm = true,
                                                       bool autoStart = true)
       : base(localEndPoint, topics, launchPlatComm, autoStart)
        {
            _adapter           = adapter;
            _connectedPlatforms = connectedPlatforms;
        }
        #endregion

        #region Receive
        /// <summary>
        /// The marker is replaced before saving, so later replies and cancel, pause or resume calls
        /// see the full request. A duplicate Id throws in SaveSpecifier and never reaches the
        /// adapter.
        /// </summary>
        protected override void ProcessRequest(RequestSpecifier<TTopicData> requestSpecifier)
        {
            var theSpecifier=GetTheRealRequestSpecifier(requestSpecifier);
                        
            // Save this one so that we can use it when storing the result for the receiver.
            SaveSpecifier(theSpecifier);

            Log.Trace("LargeMessageRequestReceiver ProcessRequest");
            _adapter.ProcessRequest(theSpecifier);
        }

        private RequestSpecifier<TTopicData> GetTheRealRequestSpecifier(RequestSpecifier<TTopicData> requestSpecifier)
        {
            var theRequest = requestSpecifier;

            var topicName = requestSpecifier.Topic.Tag;

            switch (topicName)
            {
                case "FILEBASED_MESSAGE":
                    {
                        // Reads only from this platform's local transfer location without copying
                        // from another platform first, so the file must already be there, and it
                        // is deleted once read.
                        theRequest = LargeMessageRequestReceiverFileBased<TTopicData>.GetRequestFromFile(requestSpecifier);
                        break;
                    }
            }
            
            return theRequest;
        }

        /// <summary>
        /// Cancel, pause and resume use the stored specifier of a request already processed, and
        /// otherwise go through the same file lookup as a new request.
        /// </summary>
        protected override void ProcessCancellation(RequestSpecifier<TTopicData> requestSpecifier)
        {
            // A stored specifier is used when the Id is known. Otherwise a non-marker specifier
            // passes through unchanged and a marker needs its request file to still exist.
            _adapter.ProcessCancellation(GetSpecifier(requestSpecifier.Id) ?? GetTheRealRequestSpecifier(requestSpecifier));
        }

        protected override void ProcessPausing(RequestSpecifier<TTopicData> requestSpecifier)
        {
            _adapter.ProcessPausing(GetSpecifier(requestSpecifier.Id) ?? GetTheRealRequestSpecifier(requestSpecifier));
        }

        protected override void ProcessResuming(RequestSpecifier<TTopicData> requestSpecifier)
        {
            _adapter.ProcessResuming(GetSpecifier(requestSpecifier.Id) ?? GetTheRealRequestSpecifier(requestSpecifier));
        }
        #endregion

        #region Notify        
        public void LargeMessageNotifyStateChanged(AsyncOperationState state)
        {
            NotifyStateChanged(state);
        }
        #endregion

        #region Reply
        public void LargeMessageSendResponse(RequestId requestId, Status status, TopicData<TTopicResult> data)
        {
            Log.Trace("LargeMessageSendResponse start");
            // Built from the stored specifier so the reply addresses the original request; the
            // serialization below only measures size.
            var requestResult = new RequestResult<TTopicResult>(GetSpecifier(requestId), status, data);

            var serializedRequestResult = Serializer.Serialize(requestResult);
            
            var size = serializedRequestResult.Length;
            Log.Trace("LargeMessageSendResponse serialized size {0}", size);
            // Strict less-than: a result exactly at MaxMessageBasedDataSize is sent through a
            // file.
            if (size < Interfaces.LargeMessage.Constants.MaxMessageBasedDataSize)
            {
                Log.Trace("LargeMessageSendResponse is using regular response");
                SendResponse(requestId, status, data);
            }
            else
            {
                Log.Trace("LargeMessageSendResponse is using file based response");
                // We're sending a large response. Send it via file based communications                

                // Find out where the remote platform has it's request files stored so we can copy our result into this directory.
                                
                var remotePlatformInfo = Helper.GetRemotePlatformInfo(_connectedPlatforms, requestResult.ResponseEndPoint.Platform.Id);
                // Find out where WE have our request files stored.

                var localPlatformInfo = Helper.GetLocalPlatformInfo();

                // The full result is written before the data is emptied below; reversing the steps
                // would transfer an empty result.
                LargeMessageResultSenderFileBased<TTopicResult>.TransferResultToFile(localPlatformInfo, remotePlatformInfo, requestResult);

                // The reply carries the marker tag and empty data; the full result is in the file.
                requestResult.Topic.Tag = "FILEBASED_MESSAGE";
                // Requires TTopicResult to have a parameterless constructor; the inline reply then
                // carries an empty result.
                requestResult.TopicResultData.Data = new TTopicResult();

                SendResponse(requestId, status, requestResult.TopicResultData);
            }
            Log.Trace("LargeMessageSendResponse end");
            // Skipped if a send above throws, leaving the entry stored; an unknown Id removes
            // nothing.
            DeleteSpecifier(requestId);
        }

        public void LargeMessageSendException(RequestId requestId, Exception exception)
        {
            SendException(requestId, exception);

            DeleteSpecifier(requestId);
        }
        #endregion

        #region Request specifiers collection        
        private void SaveSpecifier(RequestSpecifier<TTopicData> requestSpecifier)
        {
            lock (_requestSpecifiers)
            {
                // GetSpecifier locks the same object again, which the holding thread is allowed to
                // do, so the check and the add cannot interleave with another thread.
                if (GetSpecifier(requestSpecifier.Id) != null)
                {
                    throw new ArgumentException(string.Format("The request specifier {0} already existst in specifiers", requestSpecifier.Id));
                }

                _requestSpecifiers.Add(requestSpecifier);
            }
        }

        private RequestSpecifier<TTopicData> GetSpecifier(RequestId requestId)
        {
            RequestSpecifier<TTopicData> theSpecifier;

            lock (_requestSpecifiers)
            {
                // Matches on the inner Id value, so distinct RequestId objects for one request
                // find the same entry; null if none.
                theSpecifier = _requestSpecifiers.SingleOrDefault(s => s.Id.Id == requestId.Id);
            }

            return theSpecifier;
        }

        private void DeleteSpecifier(RequestId requestId)
        {
            RequestSpecifier<TTopicData> theSpecifier;
            lock (_requestSpecifiers)
            {
                theSpecifier           = _requestSpecifiers.SingleOrDefault(s => s.Id.Id == requestId.Id);
                
                // Remove(null) changes nothing when no entry matched.
                _requestSpecifiers.Remove(theSpecifier);
            }
        }

        /// <summary>
        /// Public entry point the adapter uses to start the base receiver.
        /// </summary>
        public void StartReceiver()
        {
            Start();
        }

        #endregion
    }
}
