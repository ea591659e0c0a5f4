using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Requests;

namespace Velledex.PlatformComm.Requests
{
    /// <summary>
    /// Sends requests through the base sender, moving oversized payloads to files and keeping each
    /// pending request's specifier until its result is ended.
    /// </summary>
    public class LargeMessageRequestSenderMessageBasedEx<TTopicData, TTopicResult> : RequestSenderBase<TTopicData, TTopicResult>, ILargeMessageRequestSender<TTopicData, TTopicResult> where TTopicData : new()
    {
        #region Fields

        private readonly Action<RequestResult<TTopicResult>, Exception> _orphanedResponseHandler;

		private readonly Velledex.PlatformComm.Interfaces.Enrollment.IConnectedPlatforms _connectedPlatforms;

        private readonly EndPoint _localEndPoint;

        private readonly List<RequestSpecifier<TTopicData>> _requestSpecifiers = new List<RequestSpecifier<TTopicData>>();

        private readonly Dictionary<RequestSpecifier<TTopicData>, String> _originalTags = new Dictionary<RequestSpecifier<TTopicData>, String>();

        #endregion Fields

        #region Public Constructors

        public LargeMessageRequestSenderMessageBasedEx(Velledex.PlatformComm.Interfaces.Enrollment.IConnectedPlatforms connectedPlatforms, EndPoint localEndPoint, IEnumerable<Topic<String>> topics, Boolean launchPlatComm = true, Boolean autoStart = true, Action<RequestResult<TTopicResult>, Exception> orphanedResponseHandler = null)
            : base(localEndPoint, topics, launchPlatComm, autoStart)
        {
			_connectedPlatforms = connectedPlatforms;
            _localEndPoint = localEndPoint;
            _orphanedResponseHandler = orphanedResponseHandler;
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Called for results whose request is not tracked; without an orphan handler they are only
        /// logged.
        /// </summary>
        protected override void HandleUnhandledRequestResult(RequestResult<TTopicResult> result, Exception exception)
        {
            if (_orphanedResponseHandler != null)
            {
                _orphanedResponseHandler(result, exception);
                return;
            }
            Log.Warn("On request complete. Request {0} was not found in the sended requests", result.Id);
        }

        #endregion Protected Methods

        #region Public Methods

        public IAsyncOperation BeginLargeMessageRequest(RequestSpecifier<TTopicData> requestData, AsyncOperationCallback callback, Object state)
        {
            // The specifier and its topic tag are stored before a marker copy may take its place
            // below, so the original tag survives for restoring it on the result; a repeated
            // request Id throws here and nothing is sent.
            SaveSpecifier(requestData);
            String jsonString = Serializer.Serialize(requestData);
            Int32 length = jsonString.Length; //Get Message length in characters
            // Above 500000 characters of serialized text the payload goes to a file and only a copy
            // of the specifier with an empty TTopicData is sent, flagged by the FILEBASED_MESSAGE
            // tag, so the caller's topic and data stay as they were; the receiver must recognise
            // that tag to load the real data.
            if (length > Interfaces.LargeMessage.Constants.MaxMessageBasedDataSize)
            {
                PlatformInfo localInfo = Helper.GetLocalPlatformInfo();
                LargeMessageRequestSenderFileBased<TTopicData>.WriteToFile(localInfo, requestData, _localEndPoint);
                requestData = LargeMessageRequestSenderFileBased<TTopicData>.MarkerCopy(requestData, new TTopicData());
            }
            // Each request carries its own caller's callback, so overlapping calls complete to the
            // callback that started them.
            return base.BeginRequest(requestData, callback, state);
        }

        public RequestResult<TTopicResult> EndLargeMessageRequest(IAsyncOperation result)
        {
            var requestResult = GetTheRealRequestResult(result);
            // The specifier is removed only here; requests that are never ended stay in the list,
            // and their Id cannot be reused.
            DeleteSpecifier(requestResult.Id);
            return requestResult;
        }

        public RequestResult<TTopicResult> GetTheRealRequestResult(RequestResult<TTopicResult> requestResult)
        {
            // Unlike the private overload, this one does not restore the original tag, since no
            // specifier lookup is made; the returned result keeps whatever tag the file content
            // holds.
            if (requestResult.Topic.Tag == "FILEBASED_MESSAGE")
            {
                requestResult = LargeMessageRequestResultFileBased<TTopicResult>.GetRequestResultFromFileEx(requestResult);
            }
			return requestResult;
        }

        private RequestResult<TTopicResult> GetTheRealRequestResult(IAsyncOperation ar)
        {
            var requestResult = EndRequest(ar);
            if (requestResult.Topic.Tag == "FILEBASED_MESSAGE")
            {
                requestResult = LargeMessageRequestResultFileBased<TTopicResult>.GetRequestResultFromFileEx(requestResult);
                // A file-based result comes back carrying the FILEBASED_MESSAGE tag; the caller's
                // original tag is restored from the one stored with the specifier, which exists only
                // while EndLargeMessageRequest has not yet deleted it.
                lock (_requestSpecifiers)
                {
                    requestResult.Topic.Tag = _originalTags[GetSpecifier(requestResult.Id)];
                }
            }
			return requestResult;
        }

        public void PauseLargeMessageRequest(IAsyncOperation result)
        {
            base.PauseRequest(result);
        }

        public void ResumeLargeMessageRequest(IAsyncOperation result)
        {
            base.ResumeRequest(result);
        }

        public void CancelLargeMessageRequest(IAsyncOperation result)
        {
            base.CancelRequest(result);
        }

        private void SaveSpecifier(RequestSpecifier<TTopicData> requestSpecifier)
        {
            lock (_requestSpecifiers)
            {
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
            RequestSpecifier<TTopicData> requestData;
            lock (_requestSpecifiers)
            {
                // SingleOrDefault throws if two entries share an Id, which SaveSpecifier prevents
                // by rejecting duplicates.
                requestData = _requestSpecifiers.SingleOrDefault(s => s.Id.Id == requestId.Id);
            }
            return requestData;
        }

        private void DeleteSpecifier(RequestId requestId)
        {
            RequestSpecifier<TTopicData> requestData;
            lock (_requestSpecifiers)
            {
                requestData = _requestSpecifiers.SingleOrDefault(s => s.Id.Id == requestId.Id);
                _requestSpecifiers.Remove(requestData);
                if (requestData != null)
                {
                    _originalTags.Remove(requestData);
                }
            }
        }

        #endregion Public Methods

		#region Public Methods
		/// <summary>	start sender. </summary>
		//==================================================================================
		public void StartSender()
		{
			base.Start();
		}
		#endregion Public Methods
	}

}
