/*
 * Sends requests through the base request machinery and switches to file transport when a
 * serialized request is too large. Every request's specifier is saved together with its topic tag.
 * An oversized request is written to a file, and a marker with the FILEBASED_MESSAGE tag is sent
 * in its place. When such a request ends, the marker result is replaced by the response read from
 * file, it gets back its saved tag, and the specifier is removed. Both collections are guarded by
 * a lock on the specifier list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.LargeDataTransfer;

namespace Velledex.PlatformComm.Requests
{
    public class LargeMessageRequestSenderMessageBased<TTopicData, TTopicResult> : RequestSenderBase<TTopicData, TTopicResult>, ILargeMessageRequestSender<TTopicData, TTopicResult>, IDisposable
        where TTopicData : new()
    {
        private readonly Action<RequestResult<TTopicResult>, Exception> _orphanedResponseHandler;

        /// <summary>
        /// Used only to look up the remote platform's info for file-based requests.
        /// </summary>
        private readonly IConnectedPlatforms _connectedPlatforms;

        private readonly EndPoint _localEndPoint;

        /// <summary>
        /// Saved specifiers, at most one per request id. Its lock also guards _originalTags.
        /// </summary>
        readonly List<RequestSpecifier<TTopicData>> _requestSpecifiers = new List<RequestSpecifier<TTopicData>>();

        /// <summary>
        /// Topic tag of each specifier as it was when saved, used to restore the tag on file-based
        /// results.
        /// </summary>
        readonly Dictionary<RequestSpecifier<TTopicData>, string> _originalTags = new Dictionary<RequestSpecifier<TTopicData>, string>();

        public LargeMessageRequestSenderMessageBased(IConnectedPlatforms connectedPlatforms,
                    EndPoint localEndPoint, IEnumerable<Topic<string>> topics, bool launchPlatComm = true, bool autoStart = true,
                    Action<RequestResult<TTopicResult>, Exception> orphanedResponseHandler = null)
            :
            base(localEndPoint, topics, launchPlatComm, autoStart)
        {
            _connectedPlatforms = connectedPlatforms;
            _localEndPoint = localEndPoint;
            _orphanedResponseHandler = orphanedResponseHandler;  
        }
        /// <summary>
        /// Results the base cannot match go to the handler given at construction; without one, they
        /// are only logged.
        /// </summary>
        protected override void HandleUnhandledRequestResult(RequestResult<TTopicResult> result, Exception exception)
        {
            if (_orphanedResponseHandler != null)
            {
                _orphanedResponseHandler(result, exception);
            }
            else
            {
                Log.Warn("On request complete. Request {0} was not found in the sended requests", result.Id);   
            }
        }

        public IAsyncOperation BeginLargeMessageRequest(RequestSpecifier<TTopicData> requestData, AsyncOperationCallback callback, Object state)
        {
            Log.Trace("BeginLargeMessageRequest start");
            // Saved before sending, so the original topic tag is still known after the marker copy
            // below is sent in its place.
            SaveSpecifier(requestData);
            string s = Serializer.Serialize(requestData);

            // Length counts the characters of the serialized string, not bytes. A request exactly
            // at the limit still goes as a message; only longer ones go by file.
            int size = s.Length;
            Log.Trace("BeginLargeMessageRequest After serialize. size = {0}", size);
            if (size > Interfaces.LargeMessage.Constants.MaxMessageBasedDataSize)
            {
                Log.Trace("BeginLargeMessageRequest is using file based request");

                // The remote platform's type picks the destination directory for the file
                // transfer.
                PlatformInfo remotePlatformInfo = Helper.GetRemotePlatformInfo(_connectedPlatforms, requestData.RequestEndPoint.Platform.Id);
                PlatformInfo localPlatformInfo = Helper.GetLocalPlatformInfo();
                TransferRequestToFileResult transferRequestToFileResult =  LargeMessageRequestSenderFileBased<TTopicData>.TransferRequestToFile(localPlatformInfo, remotePlatformInfo, requestData, _localEndPoint);
                // A marker copy with the marker tag and empty data is sent instead, since the real
                // request now travels as a file; the caller's topic and data stay as they were.
                requestData = LargeMessageRequestSenderFileBased<TTopicData>.MarkerCopy(requestData, new TTopicData());
            }
            Log.Trace("BeginLargeMessageRequest end");
            // Sends either the original request or, for a large one, the marker copy.
            return BeginRequest(requestData, callback, state);
        }

        public RequestResult<TTopicResult> EndLargeMessageRequest(IAsyncOperation result)
        {
            // The specifier is removed only after the result has been read. If reading throws, the
            // specifier stays saved.
            RequestResult<TTopicResult> requestResultEx = GetTheRealRequestResult(result);
            Log.Trace("EndLargeMessageRequest ID: {0} TOPIC: {1}", requestResultEx.Id, requestResultEx.Topic.Tag);
            DeleteSpecifier(requestResultEx.Id);
            return requestResultEx;
        }

        /// <summary>
        /// Resolves a file-based result without touching the saved specifiers, so the tag stays
        /// FILEBASED_MESSAGE. It works even for a result whose specifier was never saved or has
        /// already been removed.
        /// </summary>
        public RequestResult<TTopicResult> GetTheRealRequestResult(RequestResult<TTopicResult> requestResult)
        {
            if (requestResult.Topic.Tag == "FILEBASED_MESSAGE")
            {
                requestResult = LargeMessageRequestResultFileBased<TTopicResult>.GetRequestResultFromFile(requestResult);
            }
            return requestResult;
        }

        private RequestResult<TTopicResult> GetTheRealRequestResult(IAsyncOperation ar)
        {
            // EndRequest comes from the base and yields the result of whichever request was sent,
            // the original or the marker.
            RequestResult<TTopicResult> requestResult = EndRequest(ar);
            if (requestResult.Topic.Tag == "FILEBASED_MESSAGE")
            {
                // If no response file exists, the marker result is kept, and its tag is still
                // restored below.
                requestResult = LargeMessageRequestResultFileBased<TTopicResult>.GetRequestResultFromFile(requestResult);
                // Restores the caller's original topic. If the specifier is missing, this throws an
                // exception.
                lock (_requestSpecifiers)
                {
                    requestResult.Topic.Tag = _originalTags[GetSpecifier(requestResult.Id)];
                }
            }
            return requestResult;
        }



        /// <summary>
        /// Pause, resume and cancel pass straight through to the base operations.
        /// </summary>
        public void PauseLargeMessageRequest(IAsyncOperation result)
        {
            PauseRequest(result);
        }

        public void ResumeLargeMessageRequest(IAsyncOperation result)
        {
            ResumeRequest(result);
        }

        public void CancelLargeMessageRequest(IAsyncOperation result)
        {
            CancelRequest(result);
        }





        private void SaveSpecifier(RequestSpecifier<TTopicData> requestSpecifier)
        {
            lock (_requestSpecifiers)
            {
                // A duplicate id throws before anything is stored, and because
                // BeginLargeMessageRequest saves first, nothing is sent for it. The nested lock
                // taken inside GetSpecifier is allowed because C# locks are reentrant on the same
                // thread.
                if (GetSpecifier(requestSpecifier.Id) != null)
                {
                    throw new ArgumentException(String.Format("The request specifier {0} already existst in specifiers", requestSpecifier.Id));
                }
                _requestSpecifiers.Add(requestSpecifier);
                _originalTags[requestSpecifier] = requestSpecifier.Topic.Tag;
            }
        }

        private RequestSpecifier<TTopicData> GetSpecifier(RequestId requestId)
        {
            RequestSpecifier<TTopicData> requestSpecifier;
            lock (_requestSpecifiers)
            {
                // Matches on the inner Id value rather than the RequestId object. SaveSpecifier
                // keeps ids unique, so SingleOrDefault finds at most one match.
                requestSpecifier = _requestSpecifiers.SingleOrDefault(s => s.Id.Id == requestId.Id);
            }

            return requestSpecifier;
        }

        private void DeleteSpecifier(RequestId requestId)
        {
            RequestSpecifier<TTopicData> requestSpecifier; 
            lock (_requestSpecifiers)
            {
                requestSpecifier = _requestSpecifiers.SingleOrDefault(s => s.Id.Id == requestId.Id);
                // For an unknown id, the lookup gives null and Remove finds nothing to remove, so
                // both collections stay as they were.
                _requestSpecifiers.Remove(requestSpecifier);
                if (requestSpecifier != null)
                {
                    _originalTags.Remove(requestSpecifier);
                }
            }
        }
        /// <summary>
        /// Exposes the protected base Start to callers outside the class hierarchy.
        /// </summary>
        public void StartSender()
        {
            Start();
        }
    }
}
