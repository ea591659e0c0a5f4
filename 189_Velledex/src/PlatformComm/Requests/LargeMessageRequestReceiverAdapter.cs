/*
 * Base class for a large-message request handler. Subclasses implement the four Process callbacks,
 * and this class builds the receiver that calls them and carries their replies back. The
 * constructor adds the FILEBASED_MESSAGE topic to the caller's topics, makes sure the local
 * transfer folder exists, and creates the connected-platform view and then the receiver.
 * SendResponse, SendException and NotifyStateChanged forward to that receiver, log any exception
 * and rethrow it; Start starts it.
 */
using System;
using System.Collections.Generic;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Enrollment.Local;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.LargeMessage;
using Velledex.PlatformComm.Interfaces.Requests;
using System.Linq;

namespace Velledex.PlatformComm.Requests
{
    public abstract class LargeMessageRequestReceiverAdapter<TTopicData, TTopicResult> : IDisposable
        where TTopicResult : new()
    {
        #region Fields
        private readonly ILog _log = LogManager.Logger;
        private readonly EndPoint _localEndPoint;
        private readonly IEnumerable<Topic<string>> _topics;

        /// <summary>
        /// Created in the constructor with this adapter as its handler; every reply and the Start
        /// call go through it.
        /// </summary>
        private readonly LargeMessageRequestReceiverMessageBasedEx<TTopicData, TTopicResult> _messageRequestBasedReceiver;

        private readonly List<RequestId> _paused = new List<RequestId>();
        private readonly List<RequestId> _canceled = new List<RequestId>();
        /// <summary>
        /// Static, so one value is shared by all adapters of the same TTopicData and TTopicResult
        /// pair, and each new adapter overwrites it with its own instance.
        /// </summary>
        private static IConnectedPlatforms _connectedPlatforms;
        #endregion

        #region Constuctors
        public LargeMessageRequestReceiverAdapter(EndPoint localEndPoint,
                                                  IEnumerable<Topic<string>> topics,
                                                  bool launchPlatComm = true,
                                                  bool autoStart      = true)
        {
            _localEndPoint           = localEndPoint;

            // Copies the caller's topics so that adding the marker topic leaves their collection
            // untouched; a null topics argument throws here before anything is created.
            var mytopicList          = topics.ToList();

            // Subscribing to FILEBASED_MESSAGE lets markers for oversized requests reach the
            // receiver alongside normal requests.
            mytopicList.Add(new Topic<string>("FILEBASED_MESSAGE"));            

            _topics                  = mytopicList;

            //The file-based transfer tool is needed if we go over the maximum message size.

            try
            {
                // Make sure all the file-based large transfers locations exists on the system                
                Initialize();

                //We need to be able to assign the connected platforms here.                
                _connectedPlatforms = new MmfConnectedPlatformsEx(string.Format("LargeMessageRequestSenderAdapter.{0}", Guid.NewGuid().ToString("n")), launchPlatComm);

                // This adapter is passed as the handler. launchPlatComm goes only to the
                // connected-platform object, while the receiver always gets false.
                _messageRequestBasedReceiver = new LargeMessageRequestReceiverMessageBasedEx<TTopicData, TTopicResult>(
                    this,
                    _connectedPlatforms,
                    _localEndPoint,
                    _topics,
                    false,
                    autoStart);
            }
            catch (Exception e)
            {
                _log.Error(string.Format("Error- exception caught initializing LargeMessageRequestReceiverAdapter- {0}", e.Message));
                // throw; rethrows the original exception with its stack trace after logging, so
                // construction fails and no adapter is returned.
                throw;
            }
        }
        
        private void Initialize()
        {
            // Check file based transfer directories.
            Helper.VerifyLocalLargeMessageTransferLocationExists();
        }                

        #endregion

        #region Receive
        /// <summary>
        /// protected internal lets the receiver in the same assembly call these handlers. Each call
        /// gets the resolved specifier, already read from file for a marker request.
        /// </summary>
        protected internal abstract void ProcessRequest(RequestSpecifier<TTopicData> requestSpecifier);        

        protected internal abstract void ProcessCancellation(RequestSpecifier<TTopicData> requestSpecifier);
        
        protected internal abstract void ProcessPausing(RequestSpecifier<TTopicData> requestSpecifier);
        
        protected internal abstract void ProcessResuming(RequestSpecifier<TTopicData> requestSpecifier);
        #endregion

        #region Reply
        /// <summary>
        /// The receiver chooses between an inline reply and a file by serialized size. Only the
        /// exception message is logged, and the exception is rethrown unchanged.
        /// </summary>
        protected void SendResponse(RequestId requestId, Status status, TopicData<TTopicResult> data)
        {        
            try
            {
                _messageRequestBasedReceiver.LargeMessageSendResponse(requestId, status, data);
            }
            catch (Exception e)
            {
                _log.Error(string.Format("Error- exception caught in LargeMessageRequestReceiverAdapter.SendResponse()- {0}", e.Message));
                throw;
            }
        }

        protected void SendException(RequestId requestId, Exception exception)
        {
            try
            {
                _messageRequestBasedReceiver.LargeMessageSendException(requestId, exception);
            }
            catch (Exception e)
            {
                _log.Error(string.Format("Error- exception caught in LargeMessageRequestReceiverAdapter.SendException()- {0}", e.Message));
                throw;
            }
        }

        protected void NotifyStateChanged(AsyncOperationState state)
        {
            try
            {
                _messageRequestBasedReceiver.LargeMessageNotifyStateChanged(state);
            }
            catch (Exception e)
            {
                _log.Error(string.Format("Error- exception caught in LargeMessageRequestReceiverAdapter.NotifyStateChanged()- {0}", e.Message));
                throw;
            }
        }
        #endregion

        #region Start
        /// <summary>
        /// Starts the receiver through its public StartReceiver.
        /// </summary>
        protected void Start()
        {
            _messageRequestBasedReceiver.StartReceiver();
        }
        #endregion        

        public void Dispose()
        {
        }        
    }
}
