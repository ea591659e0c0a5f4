/*
 * Receives requests for a large-message adapter and replies to them, swapping any request tagged
 * FILEBASED_MESSAGE for the full request read from a transfer file. A reply whose serialized form
 * is too big is sent through a file instead. Each incoming request is resolved by
 * GetTheRealRequestSpecifier, stored by id in _requestSpecifiers and handed to the adapter. The
 * adapter later answers through LargeMessageSendResponse or LargeMessageSendException, which use
 * the stored specifier and then remove it. The helper class finds request files by id, pulls them
 * from another platform with a large-data transfer when needed, deserializes them and deletes
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;
using Velledex.PlatformComm.LargeDataTransfer;
using Velledex.PlatformComm.Enrollment.Local;

namespace Velledex.PlatformComm.Requests
{
    /// <summary>
    /// Represents a request receiver for request processing and replying.
    /// </summary>
    /// <typeparam name="TTopicData">Data type of the request</typeparam>
    /// <typeparam name="TTopicResult">Data type of the response</typeparam>
    public class LargeMessageRequestReceiverMessageBasedEx<TTopicData, TTopicResult>
    : RequestReceiverBase<TTopicData, TTopicResult>
        where TTopicResult : new()
    {
        #region Fields        
        private readonly LargeMessageRequestReceiverAdapter<TTopicData, TTopicResult> _adapter;
        private readonly IConnectedPlatforms _connectedPlatforms;
        private readonly List<RequestId> _paused = new List<RequestId>();
        private readonly List<RequestId> _canceled = new List<RequestId>();
        /// <summary>
        /// Specifiers of requests now in progress, matched by Id.Id. SaveSpecifier keeps at most
        /// one per id, which the SingleOrDefault lookups rely on, and the list itself is the lock
        /// object for every access.
        /// </summary>
        private readonly List<RequestSpecifier<TTopicData>> _requestSpecifiers = new List<RequestSpecifier<TTopicData>>();
        #endregion

        #region .ctors
        /// <summary>
        /// Links the receiver to the adapter that does the real work and to the connected-platform
        /// view used to find a remote platform's transfer location; the other arguments go straight
        /// to the base receiver.
        /// </summary>
        public LargeMessageRequestReceiverMessageBasedEx(LargeMessageRequestReceiverAdapter<TTopicData, TTopicResult> adapter, 
                                                         IConnectedPlatforms connectedPlatforms,
                                                         EndPoint localEndPoint,
                                                         IEnumerable<Topic<string>> topics,
                                                         bool launchPlatComm = true,
                                                         bool autoStart = true)
            : base(localEndPoint, topics, launchPlatComm, autoStart)
        {            
            _adapter = adapter;
            _connectedPlatforms = connectedPlatforms;
        }
        #endregion

        #region Receive
        /// <summary>
        /// Resolution must come before saving, so the stored specifier is the full request read
        /// from file rather than the marker. A request whose Id is already stored makes
        /// SaveSpecifier throw, and the adapter is then not called.
        /// </summary>
        protected override void ProcessRequest(RequestSpecifier<TTopicData> requestSpecifier)
        {
            var theSpecifier = GetTheRealRequestSpecifier(requestSpecifier);

            // Save this one so that we can use it when storing the result for the receiver.
            SaveSpecifier(theSpecifier);

            _adapter.ProcessRequest(theSpecifier);
        }

        /// <summary>
        /// Only a specifier tagged FILEBASED_MESSAGE is replaced, by the one read from its request
        /// file, fetched first from the sender's platform if need be. Any other tag is returned
        /// unchanged, so ordinary requests need no file access.
        /// </summary>
        private RequestSpecifier<TTopicData> GetTheRealRequestSpecifier(RequestSpecifier<TTopicData> requestSpecifier)
        {
            var theRequest = requestSpecifier;
            
            var topicName = requestSpecifier.Topic.Tag;

            switch (topicName)
            {
                case "FILEBASED_MESSAGE":
                    {
                        theRequest = LargeMessageRequestReceiverFileBased<TTopicData>.GetRequestFromFileEx(requestSpecifier);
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
            // A stored specifier wins. Only an Id that is not stored goes to the lookup, where a
            // non-marker specifier passes through as received and a marker needs its request file,
            // which GetRequestFromFile deletes after one read.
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
        /// <summary>
        /// Exposes the base class notification so the adapter can report state changes through this
        /// receiver.
        /// </summary>
        public void LargeMessageNotifyStateChanged(AsyncOperationState state)
        {
            NotifyStateChanged(state);
        }
        #endregion

        #region Reply
        public void LargeMessageSendResponse(RequestId requestId, Status status, TopicData<TTopicResult> data)
        {
            // The result is built from the stored specifier so it answers the original request. It
            // is serialized here only to measure its size.
            var requestResult = new RequestResult<TTopicResult>(GetSpecifier(requestId), status, data);

            var serializedRequestResult = Serializer.Serialize(requestResult);

            var size = serializedRequestResult.Length;

            // The test is strictly less-than, so a result whose serialized length equals
            // MaxMessageBasedDataSize already takes the file route.
            if (size < Interfaces.LargeMessage.Constants.MaxMessageBasedDataSize)
            {
                SendResponse(requestId, status, data);
            }
            else
            {
                // We're sending a large response. Send it via file based communications                

                // Find out where the remote platform has it's request files stored so we can copy our result into this directory.
                                
                var remotePlatformInfo = Helper.GetRemotePlatformInfo(_connectedPlatforms, requestResult.ResponseEndPoint.Platform.Id);
                // Find out where WE have our request files stored.

                var localPlatformInfo = Helper.GetLocalPlatformInfo();

                // The transfer receives requestResult before its data is emptied below, so it sees
                // the full result; swapping these steps would write an empty result.
                LargeMessageResultSenderFileBased<TTopicResult>.TransferResultToFile(localPlatformInfo, remotePlatformInfo, requestResult);

                // The reply carries the marker tag and empty data; the full result is in the file.
                requestResult.Topic.Tag = "FILEBASED_MESSAGE";
                // new TTopicResult() is why the class requires a parameterless constructor on
                // TTopicResult; the inline reply then carries an empty result in place of the
                // large one.
                requestResult.TopicResultData.Data = new TTopicResult();

                SendResponse(requestId, status, requestResult.TopicResultData);
            }
            
            // Runs only if the send above did not throw; otherwise the entry stays in
            // _requestSpecifiers. For an unknown Id nothing is removed.
            DeleteSpecifier(requestId);
        }

        /// <summary>
        /// Ends a request with an error. As with a normal reply, the stored specifier is removed
        /// only after the send returns.
        /// </summary>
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
                // GetSpecifier takes the same lock again, which C# lock allows for the thread
                // already holding it, so the check and the add happen as one step.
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
                // Compares the inner Id value rather than RequestId objects, so separate RequestId
                // instances for one request find the same entry; null when none is stored.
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
                
                // When nothing matched, Remove(null) finds no element and leaves the list
                // unchanged without throwing.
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
    #region Helper class
    /// <summary>
    /// Static helpers that turn a FILEBASED_MESSAGE marker into the full request kept in a transfer
    /// file named after the request Id.
    /// </summary>
    public class LargeMessageRequestReceiverFileBased<TTopicData>
    {       
        public static RequestSpecifier<TTopicData> GetRequestFromFile(RequestSpecifier<TTopicData> requestSpecifier)
        {            
            var theRequest = requestSpecifier;
            
            var transferFolderLocation = Helper.LocalLargeMessageTransfersLocation();
            // The name is the Id's string form plus a fixed suffix: an Id that formats as 42 gives
            // 42_Request.plcmlmf.
            var fileName               = string.Format("{0}_Request.plcmlmf", requestSpecifier.Id);
            var filePath               = Path.Combine(transferFolderLocation, fileName);

            // If the file is absent, File.OpenRead throws FileNotFoundException, which reaches the
            // caller.
            using (var sourceStream = File.OpenRead(filePath))
            {
                // The whole specifier, data included, comes from the file; the marker passed in
                // only supplies the Id used to build the file name.
                theRequest = Serializer.Deserialize<RequestSpecifier<TTopicData>>(sourceStream);
            }

            // After we have retrieved the data from the file, delete it, since it is no longer needed.
            File.Delete(filePath);    

        
            return theRequest;
        }
        
        /// <summary>
        /// Ensures the request file is in the local transfer folder before reading it. When the
        /// request came from another platform, the file is first pulled from that platform's
        /// transfer folder.
        /// </summary>
        public static RequestSpecifier<TTopicData> GetRequestFromFileEx(RequestSpecifier<TTopicData> requestSpecifier)
        {            
            // The platform named in the response endpoint is taken as the one that sent the
            // request and holds the file.
            var requestSourcePlatformName = requestSpecifier.ResponseEndPoint.Platform.Id;
            // The source folder follows the specifier's PlatformType and the destination folder
            // follows the local platform's type, so the two ends may keep files in different
            // places.
            var sourceFolder              = Helper.LargeMessageTransfersLocation(requestSpecifier.PlatformType);

            var localPlatformInfo = Helper.GetLocalPlatformInfo();
            var folder = Helper.LargeMessageTransfersLocation(localPlatformInfo.PlatformType);

            var fileName =  string.Format("{0}_Request.plcmlmf", requestSpecifier.Id);            
            var sourceFilePath = Path.Combine(sourceFolder, fileName);
            
            // A request from this same platform needs no copy; its file is expected to be where
            // GetRequestFromFile looks already.
            if (requestSourcePlatformName != PlatformManager.LocalPlatformName)
            {
                // A fresh Guid in the application id gives each transfer its own sender identity.
                var requestSourceEndPoint = new EndPoint(
                    new PlatformId(PlatformManager.LocalPlatformName),
                    new ApplicationId(string.Format("LargeMessageRequestSenderFileBased_{0}", Guid.NewGuid())));

                using (var largeMessageTransferSender = new TransferRequestSender(requestSourceEndPoint))
                {
                    
                    var transferSpecifier =
                        LargeDataTransferSpecifierBuilder.Build(
                            sourceFilePath,                         
                            requestSourcePlatformName,
                            PlatformManager.LocalPlatformName,
                            folder);

                    // The callback does nothing. EndTransfer is called at once, so this method
                    // waits for the transfer and the file is in place before it is read below.
                    var async = largeMessageTransferSender.BeginTransfer(transferSpecifier, ar => { }, null);

                    largeMessageTransferSender.EndTransfer(async);
                }
            }

            // For both the remote and the local case, reading and deleting the file happen in
            // GetRequestFromFile.
            return GetRequestFromFile(requestSpecifier);
        }
    }
    #endregion    
}
