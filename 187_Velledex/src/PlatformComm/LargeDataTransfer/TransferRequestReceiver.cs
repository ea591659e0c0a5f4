/*
 * Bridges requests on the TRANSFER topic to a large data transfer service. The four overrides
 * start, cancel, pause or resume a transfer, naming it by a DataId built from the request's file
 * name and source platform id; when a service call throws, they answer at once with a failed
 * status and state None. Otherwise answers come from the service's TransferringStateChanged event,
 * whose State the handler casts back to the RequestId given at initiation, so each change is
 * published as progress and end states are answered for that request. A progress icon is shown
 * when a start succeeds and hidden on a failed start or an end state.
 */
using System;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Requests;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.LargeDataTransfer
{
    public class TransferRequestReceiver : RequestReceiverBase<TransferTopicData, LargeDataTransferResult>
    {
        private readonly ILog _log;

        private readonly ILargeDataTransferService _largeDataTransferService;        
        private readonly IUserInteraction _userInteraction;
        
        public TransferRequestReceiver(ILargeDataTransferService largeDataTransferService, 
            EndPoint localEndPoint, IUserInteraction userInteraction)
            : base(localEndPoint, new[] { new Topic<string>("TRANSFER") }, false, false)
        {
            // Assigned before the argument checks so that a null dependency is logged before the
            // exception is thrown.
            _log = LogManager.Logger;

            if (largeDataTransferService == null)
            {
                _log.Error("The large data transfer service is null");
                throw new ArgumentNullException("largeDataTransferService");
            }

            if (userInteraction == null)
            {
                _log.Error("The user interaction is null");
                throw new ArgumentNullException("userInteraction");
            }

            _largeDataTransferService = largeDataTransferService;
            _userInteraction = userInteraction;

            // Subscribed before Start is called, so the handler is in place before the receiver
            // starts; that handler sends every response for a transfer whose initiation did not
            // throw.
            _largeDataTransferService.TransferringStateChanged += LargeDataTransferServiceTransferringStateChanged;

            Start();
        }

        /// <summary>
        /// No response is sent when InitiateTransferring returns normally; the request id passed to
        /// it is what the state-changed handler later casts e.State back to, so that handler's
        /// response answers this request.
        /// </summary>
        protected override void ProcessRequest(RequestSpecifier<TransferTopicData> requestSpecifier)
        {
            _log.Trace("Processing a request: {0}", requestSpecifier);

            var transferTopicData = requestSpecifier.TopicRequestData.Data;

            // Only OneToOne keeps its verification; any other request verification value maps to
            // NoVerification.
            Func<RequestDeliveryVerificationType, MessageDeliveryVerificationType> toMessageDeliveryVerificationType = verificationType =>
            {
                switch (verificationType)
                {
                    case RequestDeliveryVerificationType.OneToOne:
                        return MessageDeliveryVerificationType.OneToOne;
                    default:
                        return MessageDeliveryVerificationType.NoVerification;
                }
            };

            try
            {
                _largeDataTransferService.InitiateTransferring(new DataId(transferTopicData.FileName, transferTopicData.Source.Platform.Id),
                    transferTopicData.DestinationDirectory, transferTopicData.Source.Application.Id, requestSpecifier.Id,
                    toMessageDeliveryVerificationType(requestSpecifier.VerificationType));
                
                // Reached only when initiation did not throw; the catch below hides the icon again
                // if either the initiation or ShowIcon throws.
                _userInteraction.ShowIcon(IconType.Progress);
            }
            catch (Exception exception)
            {
                _log.Warn("An exception is caught while transferring initiation: {0}", exception);

                // A failed start is answered immediately with a false status and state None,
                // carrying no exception, unlike the Failures response in the handler below.
                var status = new Status(false);

                SendResponse(requestSpecifier.Id, status, new TopicData<LargeDataTransferResult>(
                    new LargeDataTransferResult(LargeDataTransferState.None, status)));

                _userInteraction.HideIcon(IconType.Progress);
            }

            _log.Trace("The request has been processed");
        }

        /// <summary>
        /// Cancels by DataId alone, so this message's request id is used only for a failure
        /// response; on success nothing is sent here and the answer comes from the handler when the
        /// service reports Canceled.
        /// </summary>
        protected override void ProcessCancellation(RequestSpecifier<TransferTopicData> requestSpecifier)
        {
            _log.Trace("Processing a cancel request");

            var transferTopicData = requestSpecifier.TopicRequestData.Data;

            try
            {
                _largeDataTransferService.CancelTransferring(new DataId(transferTopicData.FileName, transferTopicData.Source.Platform.Id));                
            }
            catch (Exception exception)
            {
                _log.Warn("An exception is caught while transferring cancellation: {0}", exception);

                var status = new Status(false);

                SendResponse(requestSpecifier.Id, status, new TopicData<LargeDataTransferResult>(
                    new LargeDataTransferResult(LargeDataTransferState.None, status)));
            }

            _log.Trace("The cancel request has been processed");
        }

        /// <summary>
        /// Pausing is answered here only on failure; a Paused change reaches the handler below as
        /// InProgress, which publishes the state but sends no response.
        /// </summary>
        protected override void ProcessPausing(RequestSpecifier<TransferTopicData> requestSpecifier)
        {
            _log.Trace("Processing a pause request");

            var transferTopicData = requestSpecifier.TopicRequestData.Data;

            try
            {
                _largeDataTransferService.PauseTransferring(new DataId(transferTopicData.FileName, transferTopicData.Source.Platform.Id));
            }
            catch (Exception exception)
            {
                _log.Warn("An exception is caught while transferring pausing: {0}", exception);

                var status = new Status(false);

                SendResponse(requestSpecifier.Id, status, new TopicData<LargeDataTransferResult>(
                    new LargeDataTransferResult(LargeDataTransferState.None, status)));
            }

            _log.Trace("The pause request has been processed");
        }

        /// <summary>
        /// Resuming follows the same pattern as pausing: a Resumed change is published as
        /// InProgress and gets no response.
        /// </summary>
        protected override void ProcessResuming(RequestSpecifier<TransferTopicData> requestSpecifier)
        {
            _log.Trace("Processing a resume request");

            var transferTopicData = requestSpecifier.TopicRequestData.Data;

            try
            {
                _largeDataTransferService.ResumeTransferring(new DataId(transferTopicData.FileName, transferTopicData.Source.Platform.Id));
            }
            catch (Exception exception)
            {
                _log.Warn("An exception is caught while transferring resuming: {0}", exception);

                var status = new Status(false);

                SendResponse(requestSpecifier.Id, status, new TopicData<LargeDataTransferResult>(
                    new LargeDataTransferResult(LargeDataTransferState.None, status)));
            }

            _log.Trace("The resume request has been processed");
        }

        /// <summary>
        /// Translates service state changes into operation states published for the originating
        /// request, and turns end states into the response for that request.
        /// </summary>
        private void LargeDataTransferServiceTransferringStateChanged(object sender, TransferringStateChangedEventArgs e)
        {
            _log.Trace("Transferring state has changed: {0}", e.ChangeType);

            // Change types not listed below stay Unknown.
            var asyncOperationStateType = AsyncOperationStateType.Unknown;

            switch (e.ChangeType)
            {
                case TransferringStateChangeType.Completed:
                    asyncOperationStateType = AsyncOperationStateType.Succeeded;
                    break;
                case TransferringStateChangeType.Failed:
                    asyncOperationStateType = AsyncOperationStateType.Failed;
                    break;
                case TransferringStateChangeType.Canceled:
                    asyncOperationStateType = AsyncOperationStateType.Cancelled;
                    break;
                case TransferringStateChangeType.Paused:
                case TransferringStateChangeType.Resumed:
                case TransferringStateChangeType.InitiateInProgress:
                case TransferringStateChangeType.InProgress:
                    asyncOperationStateType = AsyncOperationStateType.InProgress;
                    break;
            }

            // Every change, Unknown included, is published with the service's percentage before
            // any response is sent, so listeners see the end state before the request is answered.
            NotifyStateChanged(new AsyncOperationState((RequestId)e.State, asyncOperationStateType, e.Percentage));

            // Only Succeeded and Cancelled are answered in this branch; Failed, the same value as
            // Failures, is answered with a negative response in the branch below.
            if (asyncOperationStateType == AsyncOperationStateType.Succeeded ||
                asyncOperationStateType == AsyncOperationStateType.Cancelled)
            {
                // For example, Completed maps to Succeeded, giving Status(true) and state
                // Succeeded, while Canceled maps to Cancelled, giving Status(false) and state
                // Cancelled, so a cancellation is answered as unsuccessful.
                var status = new Status(asyncOperationStateType == AsyncOperationStateType.Succeeded);

                var largeDataTransferState = asyncOperationStateType == AsyncOperationStateType.Succeeded ? 
                    LargeDataTransferState.Succeeded : LargeDataTransferState.Cancelled;

                SendResponse((RequestId)e.State, status, new TopicData<LargeDataTransferResult>(
                    new LargeDataTransferResult(largeDataTransferState, status)));

                // The icon shown at initiation is hidden once the transfer has ended.
                _userInteraction.HideIcon(IconType.Progress);
            }
            else if (e.ChangeType == TransferringStateChangeType.Failures)
            {
                var status = new Status(false);

                // This failure response carries the service's exception, which the initiation,
                // cancel, pause and resume failure responses above leave out.
                SendResponse((RequestId)e.State, status, new TopicData<LargeDataTransferResult>(
                    new LargeDataTransferResult(LargeDataTransferState.None, status, e.Exception)));

                _userInteraction.HideIcon(IconType.Progress);
            }
        }
    }
}
