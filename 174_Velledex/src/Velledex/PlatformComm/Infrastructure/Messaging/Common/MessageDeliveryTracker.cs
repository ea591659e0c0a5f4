/*
 * Records how each sent message ends and reports it to the app that sent it. StartTracking wraps a
 * message in an ItemDelivery with a timeout and stores it by id. Storage manager events and
 * MarkAsDelivered or MarkAsFailed then end or fail that delivery. Every 100 ms a background thread
 * collects started deliveries that are delivered, timed out or failed, and reports each one on a
 * new thread to the callback registered for the message's source application. It then drops them
 * from the dictionary. For NotGuaranteed messages that fail or time out, the stored original is
 * deleted before the report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;
using Velledex.PlatformComm.Infrastructure.Messaging.Transfer;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public sealed class MessageDeliveryTracker : CompositeResource, IMessageDeliveryTracker
    {
        /// <summary>
        /// Polling interval of the tracking loop; an outcome is reported up to about this long
        /// after it becomes known.
        /// </summary>
        private const int TrackingDelayMilliseconds = 100;
        /// <summary>
        /// Used only for NotGuaranteed messages whose header timeout is 0.
        /// </summary>
        private const int NotGuaranteedConfirmationTimeout = 5000;
        
        private readonly IMessageStorageManager _messageStorageManager;
        private readonly IMessageStorage _messageStorage;
        /// <summary>
        /// Keyed by the source application, not the destination, so results go back to the sending
        /// app; accessed only inside Sync calls.
        /// </summary>
        private readonly Dictionary<string, MessageDeliveredDelegate> _registeredCallbacks = new Dictionary<string, MessageDeliveredDelegate>();
        /// <summary>
        /// Keyed by Header.Id. An entry lives from StartTracking until the loop reports it, and
        /// mark calls for ids not in here do nothing.
        /// </summary>
        private readonly Dictionary<string, ItemDelivery<IMessage>> _deliveries = new Dictionary<string, ItemDelivery<IMessage>>();
     
        private readonly ILog _log = LogManager.Logger;

        public bool SpawnedThreadExited { get; set; }

        public MessageDeliveryTracker(IMessageStorageManager messageStorageManager, IMessageStorage messageStorage, string currentPlatform) : base(messageStorageManager)
        {
            if (messageStorageManager == null)
            {
                _log.Error("The message storage manager is null");
                throw new ArgumentNullException("messageStorageManager");
            }

            if (messageStorage == null)
            {
                _log.Error("The message storage is null");
                throw new ArgumentNullException("messageStorage");
            }

            _messageStorageManager = messageStorageManager;
            _messageStorage = messageStorage;

            // These storage manager events are the transfer side's way of reporting outcomes; both
            // handlers swallow ObjectDisposedException so a late event after disposal does not
            // reach the raiser.
            _messageStorageManager.MessageDelivered += MessageStorageManagerMessageDelivered;
            _messageStorageManager.MessageNotSent += MessageStorageManagerMessageNotSent;

            var threadName = string.Format("MSG DLVRY TRACKER of '{0}'", currentPlatform);
            var thread = new Thread(TrackDeliveriesUntilDisposed) { IsBackground = true, Name = threadName };
            thread.Start();

            Sync.FinishInitialization();
        }

        public void StartTracking(IMessage message)
        {
            _log.Trace("Starting to track a message: {0}", message);

            if (message == null)
            {
                _log.Error("The message is null");
                throw new ArgumentNullException("message");
            }

            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                // The same id cannot be tracked twice at once; a second StartTracking with it
                // throws until the first delivery has been reported and removed.
                if (_deliveries.ContainsKey(message.Header.Id))
                {
                    _log.Error("The message is already being tracked");
                    throw new ArgumentException("The message is already being tracked", "message");
                }

                var delivery = new ItemDelivery<IMessage>(message);
                // Example: a NotGuaranteed message with timeout 0 is started with 5000, while a
                // Guaranteed message with timeout 0 is started with 0 unchanged.
                if (message.Header.DeliveryType == MessageDeliveryType.NotGuaranteed && message.Header.MessageDeliveryTimeout == 0)
                {
                    delivery.Start(NotGuaranteedConfirmationTimeout);
                }
                else
                {
                    delivery.Start(message.Header.MessageDeliveryTimeout);
                }
                _deliveries.Add(message.Header.Id, delivery);
            });

            _log.Trace("The tracking has been started");
        }

        public void RegisterCallback(string appId, MessageDeliveredDelegate callback)
        {
            _log.Trace("Registering an app id for message delivering: {0}", appId);

            if (string.IsNullOrEmpty(appId))
            {
                _log.Error("The app id is empty");
                throw new ArgumentException("The app id is empty", "appId");
            }

            if (callback == null)
            {
                _log.Error("The callback is null");
                throw new ArgumentNullException("callback");
            }

            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                // Registering again for the same app id replaces the earlier callback.
                if (_registeredCallbacks.ContainsKey(appId))
                {
                    _registeredCallbacks[appId] = callback;
                }
                else
                {
                    _registeredCallbacks.Add(appId, callback);
                }
            });

            _log.Trace("The app id has been registered for message delivering");
        }

        public void UnregisterCallback(string appId)
        {
            _log.Trace("Unregistering an app id from message delivering: {0}", appId);

            if (string.IsNullOrEmpty(appId))
            {
                _log.Error("The app id is empty");
                throw new ArgumentException("The app id is empty", "appId");
            }

            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                if (!_registeredCallbacks.ContainsKey(appId))
                {
                    _log.Error("The app id is not registered for message delivering");
                    throw new ArgumentException("The app id is not registered for message delivering", "appId");
                }

                _registeredCallbacks.Remove(appId);
            });

            _log.Trace("The app id has been unregistered from message delivering");
        }

        /// <summary>
        /// MarkAsDelivered and MarkAsFailed check only for null; an unknown id passes the check and
        /// is then ignored.
        /// </summary>
        public void MarkAsDelivered(string messageId)
        {            
            if (messageId == null)
            {
                _log.Error("The message is null");
                throw new ArgumentNullException("messageId");
            }

            _log.Trace("Marking a message as a delivered one: {0}", messageId);
            MarkAsDeliveredInternal(messageId);
        }

        public void MarkAsFailed(string messageId)
        {           
            if (messageId == null)
            {
                _log.Error("The messageId is null");
                throw new ArgumentNullException("messageId");
            }

            _log.Trace("Marking a message as a failed one: {0}", messageId);
            MarkAsFailedInternal(messageId);
        }

        /// <summary>
        /// The tracking thread is not stopped here; it leaves its loop on the next IsDisposed check
        /// or refused Sync call.
        /// </summary>
        protected override void HandleDisposing()
        {
            _messageStorageManager.MessageDelivered -= MessageStorageManagerMessageDelivered;
            _messageStorageManager.MessageNotSent -= MessageStorageManagerMessageNotSent;

            base.HandleDisposing();
            _log.Trace("The message tracker has been disposed");
        }

        private void TrackDeliveriesUntilDisposed()
        {
            _log.Trace("Tracking started");
            while (!IsDisposed)
            {
                try
                {
                    // A delivery counts as finished once it is started and delivered, timed out or
                    // failed. The list is copied under Sync so callbacks run outside the lock.
                    var finishedOnes = Sync.ExecuteEnsuringNotDisposed(() => _deliveries.Values.Where(d => d.IsStarted && (d.IsDelivered || d.IsTimeoutExpired || d.IsFailed)).ToList());
                    foreach (var delivery in finishedOnes)
                    {
                        // A delivery whose source app has no registered callback is still removed
                        // below, so its outcome is dropped without a report.
                        var app = delivery.Item.Header.SourceAddress.Application;
                        var callback = Sync.ExecuteEnsuringNotDisposed(() =>
                        {
                            MessageDeliveredDelegate found;
                            return _registeredCallbacks.TryGetValue(app, out found) ? found : null;
                        });
                        if (callback != null)
                        {
                            MakeCallbackAsync(callback, delivery);
                        }
                    }

                    // Removal comes after every report has been dispatched. A mark call landing in
                    // between changes nothing, because each result was already read in
                    // MakeCallbackAsync.
                    Sync.ExecuteEnsuringNotDisposed(() => finishedOnes.ForEach(d =>
                    {
                        _deliveries.Remove(d.Item.Header.Id);
                    }));

                    Thread.Sleep(TrackingDelayMilliseconds);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
            }
            
            _log.Trace("Tracking finished");
            SpawnedThreadExited = true;
        }

        private void MakeCallbackAsync(MessageDeliveredDelegate callback, ItemDelivery<IMessage> delivery)
        {            
            // Timeout takes precedence over failure, and failure over delivery: if
            // IsTimeoutExpired is set, the result is TimeoutExpired whatever the other flags say.
            var deliveryResult = MessageDeliveryResult.Delivered;
            if (delivery.IsTimeoutExpired)
            {
                deliveryResult = MessageDeliveryResult.TimeoutExpired;
            }
            else if (delivery.IsFailed)
            {
                deliveryResult = MessageDeliveryResult.Failed;
            }

            if (delivery.Item.Header.DeliveryType == MessageDeliveryType.NotGuaranteed)
            {
                // point of decision: remove original if failed
                if (deliveryResult == MessageDeliveryResult.Failed || deliveryResult == MessageDeliveryResult.TimeoutExpired)
                {
                    _log.Trace("Not guaranteed message delivery of '{0}' failed due to '{1}'. Removing the original message...", delivery.Item, deliveryResult);
                    // The delete runs synchronously on the tracking thread before the callback
                    // thread starts. An InvalidOperationException is logged and ignored so the
                    // report still goes out.
                    try
                    {
                        _messageStorage.Delete(delivery.Item.Header.Id, true);
                    }
                    catch (InvalidOperationException)
                    {
                        _log.Trace("Could not delete original message '{0}' when its not guaranteed delivery failed", delivery.Item.Header.Id);
                        // skip
                    }
                }
            }
         

            var callbackAppId = delivery.Item.Header.SourceAddress.Application;
            var threadName = string.Format("MSG DLVRD CLBK for APP ID: '{0}'", callbackAppId);
            // Exceptions from the app's callback are logged and suppressed here, since in .NET an
            // unhandled exception on a thread ends the process.
            var thread = new Thread(delegate()
                {
                    try
                    {
                        callback(delivery.Item.Header.Id, deliveryResult);
                    }
                    catch (Exception e)
                    {
                        _log.Warn("An exception is caught while reporting the message delivery result: {0}. App ID: {1}. Message ID: {2}. Suppressing the exception...", e.Message, callbackAppId, delivery.Item.Header.Id);
                    }
                })
                {
                    IsBackground = true,
                    Name = threadName
                };
            
            thread.Start();
        }        

        private void MessageStorageManagerMessageDelivered(object sender, MessageDeliveredEventArgs e)
        {
            try
            {
                MarkAsDeliveredInternal(e.MessageId);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void MessageStorageManagerMessageNotSent(object sender, MessageSentEventArgs e)
        {
            try
            {
                MarkAsFailedInternal(e.Message.Header.Id);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// End and Fail reach only deliveries still tracked; ids never tracked or already reported
        /// and removed are ignored without error.
        /// </summary>
        private void MarkAsDeliveredInternal(string messageId)
        {            
            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                if (_deliveries.ContainsKey(messageId))
                {
                    _deliveries[messageId].End();
                }
            });
        }

        private void MarkAsFailedInternal(string messageId)
        {
            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                if (_deliveries.ContainsKey(messageId))
                {
                    _deliveries[messageId].Fail();
                }
            });
        }       
    }
}
