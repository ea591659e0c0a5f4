/*
 * Answers requests on the "STATUS" topic with a snapshot of the transfers reported by a large data
 * transfer service. The constructor creates the list, subscribes to the service's
 * TransferringStateChanged event and only then calls Start. From then on the handler keeps one
 * Transferring entry per file name and source platform pair: it creates entries only on an Added
 * change and otherwise updates existing ones. ProcessRequest copies the list under the same lock
 * and sends it back with a success status. Cancellation, pausing and resuming only log a warning.
 * The list is the only state shared between the event handler and request processing, and it is
 * guarded by locking on the list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Requests;

namespace Velledex.PlatformComm.LargeDataTransfer
{
    public class StatusRequestReceiver : RequestReceiverBase<StatusTopicData, StatusTopicResult>
    {
        #region Declarations

        private readonly ILog _log;

        private readonly ILargeDataTransferService _largeDataTransferService;

        /// <summary>
        /// Also serves as the lock object. Nothing here removes entries, so the list grows with
        /// each distinct file and platform pair.
        /// </summary>
        private readonly List<Transferring> _transferrings; 

        #endregion

        #region Constructors

        public StatusRequestReceiver(ILargeDataTransferService largeDataTransferService, EndPoint localEndPoint) :
            base(localEndPoint, new Topic<string>[] { new Topic<string>("STATUS") }, false, false)
        {
            _log = LogManager.Logger;

            if (largeDataTransferService == null)
            {
                _log.Error("The large data transfer service is null");
                throw new ArgumentNullException("largeDataTransferService");
            }
            // The list must exist before the subscription below, since the handler locks on it and
            // would throw on a null field.
            _transferrings = new List<Transferring>();
            _largeDataTransferService = largeDataTransferService;
            _largeDataTransferService.TransferringStateChanged += LargeDataTransferServiceTransferringStateChanged;
            // Called last, so a request handled at once already finds the list and subscription in
            // place.
            Start();
        }

        #endregion

        #region Methods Implementation

        protected override void ProcessRequest(RequestSpecifier<StatusTopicData> requestSpecifier)
        {
            _log.Trace("Processing a request: {0}", requestSpecifier);
            // The array copies only references, so the lock is held briefly and the list cannot
            // change during enumeration. Each entry's State and Percentage may still change while
            // the response is built.
            Transferring[] optimisticTransferrings;
            lock (_transferrings)
                optimisticTransferrings = _transferrings.ToArray();

            // The status is always success, even when no transfers have been seen and the array is
            // empty.
            SendResponse(requestSpecifier.Id, new Status(true), new TopicData<StatusTopicResult>(new StatusTopicResult(optimisticTransferrings)));
            _log.Trace("The request has been processed");
        }

        /// <summary>
        /// The request is neither stopped nor answered; only a warning is logged.
        /// </summary>
        protected override void ProcessCancellation(RequestSpecifier<StatusTopicData> requestSpecifier)
        {
            _log.Warn("Cancellation is not supported");
        }

        protected override void ProcessPausing(RequestSpecifier<StatusTopicData> requestSpecifier)
        {
            _log.Warn("Pausing is not supported");
        }

        protected override void ProcessResuming(RequestSpecifier<StatusTopicData> requestSpecifier)
        {
            _log.Warn("Resuming is not supported");
        } 

        #endregion

        #region Handlers

        private void LargeDataTransferServiceTransferringStateChanged(object sender, TransferringStateChangedEventArgs e)
        {
            _log.Trace("Transferring state has changed: {0}", e.ChangeType);
            lock (_transferrings)
            {
                // A change type not handled below leaves state at the enum's default value, which
                // is then written onto any matching entry.
                TransferringState state = default(TransferringState);
                switch (e.ChangeType)
                {
                    case TransferringStateChangeType.Added:
                        state = TransferringState.Added;
                        break;
                    case TransferringStateChangeType.SendingInitiated:
                        state = TransferringState.SendingInitiated;
                        break;
                    case TransferringStateChangeType.SendingFailed:
                        state = TransferringState.SendingFailed;
                        break;
                    case TransferringStateChangeType.SendingInitiationWaiting:
                        state = TransferringState.SendingInitiationWaiting;
                        break;
                    case TransferringStateChangeType.SendingInitiatedFailed:
                        state = TransferringState.SendingInitiatedFailed;
                        break;
                    case TransferringStateChangeType.SendingInProgress:
                        state = TransferringState.SendingInProgress;
                        break;
                    case TransferringStateChangeType.SendingOk:
                        state = TransferringState.SendingOk;
                        break;
                }

                // Example: Added for file "a" from source "s" at 0 creates an entry, and
                // SendingInProgress at 40 then updates it. A second Added for the same pair resets
                // that entry instead of adding a duplicate.
                if (state == TransferringState.Added)
                {
                    // SingleOrDefault throws if two entries match. This branch is the only one
                    // that adds, and it adds only after finding no match, which keeps the pair
                    // unique.
                    var transfering = _transferrings.SingleOrDefault(t => t.FileName.Cmp(e.DataId.Id) && t.SourcePlatfromId.Cmp(e.DataId.SourceServer));
                    if (transfering == null)
                        _transferrings.Add(new Transferring(e.DataId.Id, e.DataId.SourceServer, state, e.Percentage));
                    else
                    {
                        transfering.State = state;
                        transfering.Percentage = e.Percentage;
                    }
                }
                else
                {
                    // A change for a pair with no entry is ignored, so a transfer whose Added
                    // change was never received never appears.
                    var transfering = _transferrings.SingleOrDefault(t => t.FileName.Cmp(e.DataId.Id) && t.SourcePlatfromId.Cmp(e.DataId.SourceServer));
                    if (transfering != null)
                    {
                        transfering.State = state;
                        transfering.Percentage = e.Percentage;
                    }
                }
            }
        }

        #endregion
    }
}
