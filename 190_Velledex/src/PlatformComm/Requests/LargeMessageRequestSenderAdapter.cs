/*
 * Wraps an inner message-based sender behind ILargeMessageRequestSender and adds logging and
 * orphan handling. The constructor checks the local transfer location and creates a uniquely named
 * connected-platforms object. It then builds the inner sender with the caller's topics plus the
 * marker topic. Begin and End calls pass straight through to the inner sender. Results that the
 * inner sender reports as orphaned come back through InternalOrphanedResponseHandler, which has
 * the inner sender resolve any file-based content before calling the overridable
 * OrphanedResponseHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Enrollment.Local;

namespace Velledex.PlatformComm.Requests
{
    public class LargeMessageRequestSenderAdapter<TTopicData, TTopicResult> :
        ILargeMessageRequestSender<TTopicData, TTopicResult>,
        IDisposable
        where TTopicData : new()
    {
        readonly ILog _log = LogManager.Logger;

        private readonly EndPoint _localEndPoint;
        readonly LargeMessageRequestSenderMessageBasedEx<TTopicData, TTopicResult> _messageBasedRequestSender;

        /// <summary>
        /// Static, so every adapter shares one value; each construction assigns a new instance to
        /// it.
        /// </summary>
        static IConnectedPlatforms _connectedPlatforms;

        public LargeMessageRequestSenderAdapter(EndPoint localEndPoint,
            IEnumerable<Topic<string>> topics, bool launchPlatComm = true, bool autoStart = true)
        {

            _localEndPoint = localEndPoint;
            // ToList copies the topics, so adding the marker topic leaves the caller's sequence
            // untouched.
            List<Topic<string>> topicList = topics.ToList();
            topicList.Add(new Topic<string>("FILEBASED_MESSAGE"));
            try
            {
                Initialize();

                // The "n" format gives 32 hex digits without hyphens, so each adapter gets a
                // distinct name.
                _connectedPlatforms = new MmfConnectedPlatformsEx(String.Format("LargeMessageRequestSenderAdapter.{0}", Guid.NewGuid().ToString("n")), launchPlatComm);
                // launchPlatComm goes to the platforms object above; the inner sender receives
                // false for it.
                _messageBasedRequestSender = new LargeMessageRequestSenderMessageBasedEx<TTopicData, TTopicResult>(_connectedPlatforms, _localEndPoint, topicList, false,
                                                                                autoStart, InternalOrphanedResponseHandler);
            }
            catch (Exception ex)
            {
                _log.Error(String.Format("Error- exception caught initializing LargeMessageRequestSenderAdapter- {0}", ex.Message));
                // A bare throw rethrows after logging and keeps the original stack trace.
                throw;
            }
        }
        void Initialize()
        {
            Helper.VerifyLocalLargeMessageTransferLocationExists();

        }
        /// <summary>
        /// Timeouts are dropped without logging. Any other failure is logged and not rethrown, so
        /// it never propagates out of this handler.
        /// </summary>
        void InternalOrphanedResponseHandler(RequestResult<TTopicResult> requestResult, Exception exception)
        {
            try
            {
                RequestResult<TTopicResult> realRequestResult = requestResult;
                realRequestResult = _messageBasedRequestSender.GetTheRealRequestResult(requestResult);
                OrphanedResponseHandler(realRequestResult, exception);
            }
            catch (TimeoutException)
            {
                
            }
            catch (Exception ex)
            {
                _log.Error(String.Format("Error- exception caught in LargeMessageRequestSenderAdapter.InternalOrphanedResponseHandler()- {0}", ex));
            }
        }
        /// <summary>
        /// Subclasses override this to act on orphaned results; the default only logs a warning
        /// with the request id.
        /// </summary>
        protected virtual void OrphanedResponseHandler(RequestResult<TTopicResult> requestResult, Exception exception)
        {
            _log.Warn("On request complete. Request {0} was not found in the sended requests", requestResult.Id);
        }
        /// <summary>
        /// Lets a subclass start the inner sender itself, for instance when the adapter was built
        /// with autoStart false.
        /// </summary>
        protected void Start()
        {
            _messageBasedRequestSender.StartSender();
        }

        public void Dispose()
        {
            _messageBasedRequestSender.Dispose();
        }
        #region ILargeMessageRequestSender Members

        public IAsyncOperation BeginLargeMessageRequest(RequestSpecifier<TTopicData> specifier, AsyncOperationCallback callback,
                                                        Object state)
        {
            try
            {
                // Each request carries its own caller's callback, so overlapping calls complete to
                // the callback that started them.
                return _messageBasedRequestSender.BeginLargeMessageRequest(specifier, callback, state);
            }
            catch (Exception ex)
            {
                _log.Error(String.Format("Error- exception caught in LargeMessageRequestSenderAdapter.BeginLargeMessageRequest()- {0}", ex.Message));
                throw;
            }
        }

        public RequestResult<TTopicResult> EndLargeMessageRequest(IAsyncOperation result)
        {
            try
            {
                return _messageBasedRequestSender.EndLargeMessageRequest(result);   
            }
            catch (TimeoutException)
            {                
                throw;
            }
            catch (Exception ex)
            {
                _log.Error(String.Format("Error- exception caught in LargeMessageRequestSenderAdapter.EndLargeMessageRequest()- {0}", ex));
                throw;
            }
            
        }

        /// <summary>
        /// Pause, resume and cancel are not offered by the adapter; each of the three throws
        /// NotSupportedException.
        /// </summary>
        public void PauseLargeMessageRequest(IAsyncOperation result)
        {
            throw new NotSupportedException();
        }

        public void ResumeLargeMessageRequest(IAsyncOperation result)
        {
            throw new NotSupportedException();
        }

        public void CancelLargeMessageRequest(IAsyncOperation result)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
