/*
 * Delivers messages through a shared message storage. Send marks a message as Received if its
 * destination server matches this platform, or as Sent otherwise, then starts delivery tracking
 * and inserts it. A background thread waits on an auto-reset event. Storage insert and status
 * events and new registrations set that event. On each wake the thread scans storage for Received
 * queue heads addressed here and runs each registered app's callback on its own thread. An id
 * stays in _messagesBeingReported from dispatch until storage reports it deleted or the callback
 * throws, so a message in flight is not dispatched twice. A successful callback deletes the
 * message and marks it delivered in the tracker, which this broker owns and disposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public sealed class MessageBroker : CompositeResource, IMessageBrokerService
    {
        private readonly ILog _log = LogManager.Logger;

        private readonly IMessageStorage _messageStorage;
        private readonly IMessageDeliveryTracker _messageDeliveryTracker;
        private readonly string _currentPlatform;
        /// <summary>
        /// One receive callback per app id, keyed by the destination application name; it is read
        /// and written only inside Sync calls shared with the serving and callback threads.
        /// </summary>
        private readonly Dictionary<string, MessageReceivedDelegate> _registeredCallbacks = new Dictionary<string, MessageReceivedDelegate>();
        /// <summary>
        /// Ids of messages whose callback thread has been started but not finished; it is a List,
        /// so each Contains check is linear in the number of callbacks in flight.
        /// </summary>
        private readonly List<string> _messagesBeingReported = new List<string>();
        /// <summary>
        /// Auto-reset: several Set calls between two waits wake the thread only once. That is
        /// enough because each pass rescans all of storage. The field is not readonly because
        /// disposal closes it and sets it to null.
        /// </summary>
        private AutoResetEvent _messagesChangedEvent = new AutoResetEvent(false);

        public bool SpawnedThreadExited { get; set; }

        public MessageBroker(IMessageStorage messageStorage, IMessageDeliveryTracker messageDeliveryTracker, string currentPlatform)
            : base(messageStorage)
        {
            if (messageStorage == null)
            {
                _log.Error("The message storage is null");
                throw new ArgumentNullException("messageStorage");
            }

            if (messageDeliveryTracker == null)
            {
                _log.Error("The message delivery tracker is null");
                throw new ArgumentNullException("messageDeliveryTracker");
            }

            if (currentPlatform == null)
            {
                _log.Error("The current platform is null");
                throw new ArgumentNullException("currentPlatform");
            }

            _messageStorage = messageStorage;
            _messageDeliveryTracker = messageDeliveryTracker;
            _currentPlatform = currentPlatform;

            // The serving thread runs one scan before its first wait, so messages already in
            // storage at construction are found even without an event.
            _messageStorage.MessagesInserted += MessageStorageMessagesInserted;
            _messageStorage.MessagesStatusUpdated += MessageStorageMessagesStatusUpdated;
            _messageStorage.MessagesDeleted += MessageStorageMessagesDeleted;

            var threadName = string.Format("MSG RCVR of '{0}'", _currentPlatform);
            // A background thread does not keep the process alive; it stops on its own when
            // disposal wakes it.
            var thread = new Thread(ServeRegisteredCallbacksUntilDisposed) { IsBackground = true, Name = threadName };
            thread.Start();

            Sync.FinishInitialization();
        }

        // IMessageBroker
        public void Send(IMessage message)
        {
            _log.Trace("Sending a message (actually, putting it into the storage)");

            if (message == null)
            {
                _log.Error("The message is null");
                throw new ArgumentNullException("message");
            }

            // Messages for this platform get Received, the status the serving loop looks for, so
            // they are dispatched locally without a transfer. Any other destination gets Sent.
            if (message.Header.DestinationAddress.Server.Cmp(_currentPlatform))
            {
                message.Header.Status = MessageStatus.Received;
            }
            else
            {
                message.Header.Status = MessageStatus.Sent;
            }

            // An id is needed before tracking, because the tracker keys deliveries by Header.Id
            // and rejects an id it already tracks.
            message.Header.EnsureIdExist();
            // Tracking starts before the insert, so the MarkAsDelivered call made by a fast local
            // callback already finds the delivery entry.
            _messageDeliveryTracker.StartTracking(message);
            _messageStorage.Insert(message, true);
            _log.Trace("{0}: Message {1} has been sent (actually, has been put into the storage)", _currentPlatform, message);
        }

        // IMessageBroker
        public void RegisterForMessageReceiving(string appId, MessageReceivedDelegate callback)
        {
            _log.Trace("Registering an app id for message receiving: {0}", appId);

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

            // A second registration for the same app id replaces the first. Setting the event
            // makes the serving thread rescan, so messages already waiting for this app are
            // dispatched now.
            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                if (_registeredCallbacks.ContainsKey(appId))
                {
                    _registeredCallbacks[appId] = callback;
                }
                else
                {
                    _registeredCallbacks.Add(appId, callback);
                }

                _messagesChangedEvent.Set();
            });

            _log.Trace("The app id has been registered for message receiving");
        }

        // IMessageBroker
        public void UnregisterForMessageReceiving(string appId)
        {
            _log.Trace("Unregistering an app id from message receiving: {0}", appId);

            if (string.IsNullOrEmpty(appId))
            {
                _log.Error("The app id is empty");
                throw new ArgumentException("The app id is empty", "appId");
            }

            // Unknown app ids throw. Callbacks whose threads have already started still run to the
            // end.
            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                if (!_registeredCallbacks.ContainsKey(appId))
                {
                    _log.Error("The app id is not registered for message receiving");
                    throw new ArgumentException("The app id is not registered for message receiving", "appId");
                }

                _registeredCallbacks.Remove(appId);
            });

            _log.Trace("The app id has been unregistered from message receiving");
        }

        // IMessageBroker
        public void RegisterForMessageDelivering(string appId, MessageDeliveredDelegate callback)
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

            // The tracker matches this callback against the source application of tracked
            // messages, so it reports the fate of messages this app sent.
            _messageDeliveryTracker.RegisterCallback(appId, callback);
            _log.Trace("The app id has been registered for message delivering");
        }

        // IMessageBroker
        public void UnregisterForMessageDelivering(string appId)
        {
            _log.Trace("Unregistering an app id from message delivering: {0}", appId);

            if (string.IsNullOrEmpty(appId))
            {
                _log.Error("The app id is empty");
                throw new ArgumentException("The app id is empty", "appId");
            }

            _messageDeliveryTracker.UnregisterCallback(appId);
            _log.Trace("The app id has been unregistered from message delivering");
        }

        /// <summary>
        /// The event is set before it is closed, so the serving thread wakes and sees IsDisposed.
        /// If the thread is instead back in WaitOne on the closed or nulled event, it fails with
        /// one of the two exceptions its loop treats as a stop.
        /// </summary>
        protected override void HandleDisposing()
        {
            _messageStorage.MessagesInserted -= MessageStorageMessagesInserted;
            _messageStorage.MessagesStatusUpdated -= MessageStorageMessagesStatusUpdated;
            _messageStorage.MessagesDeleted -= MessageStorageMessagesDeleted;
            _messageDeliveryTracker.Dispose();

            _messagesChangedEvent.Set();
            _messagesChangedEvent.Close();
            _messagesChangedEvent = null;

            base.HandleDisposing();
            _log.Trace("The message broker of '{0}' has been disposed", _currentPlatform);
        }

        /// <summary>
        /// Drains in a loop until a pass finds no pending message, pausing 1 ms between passes, and
        /// only then blocks on the event.
        /// </summary>
        private void ServeRegisteredCallbacksUntilDisposed()
        {
            _log.Trace("Started serving the registered callbacks");
            while (!IsDisposed)
            {
                try
                {
                    // hasMessages counts every undispatched Received header addressed here,
                    // including those for apps with no callback, so this inner loop keeps polling
                    // every millisecond while any such message remains.
                    while (ServeRegisteredCallbacksOnce())
                    {
                        Thread.Sleep(1);
                    }
                    _messagesChangedEvent.WaitOne();
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (NullReferenceException)
                {
                    break;
                }
            }
            _log.Trace("Finished serving the registered callbacks");
            SpawnedThreadExited = true;
        }

        private bool ServeRegisteredCallbacksOnce()
        {
            return Sync.ExecuteEnsuringNotDisposed(() =>
            {
                // Example: with this platform "A", a Received header addressed to server "A" whose
                // id is not in flight qualifies. A Sent header, or one addressed to "B", does not.
                var headersForCallbacks = _messageStorage.GetHeaders().Where(h => h.DestinationAddress.Server.Cmp(_currentPlatform)
                    && h.Status == MessageStatus.Received && !_messagesBeingReported.Contains(h.Id)).ToList();
                var hasMessages = headersForCallbacks.Any();

                // Only queue heads are dispatched, while hasMessages above still counts the
                // non-head headers.
                var queueHeadsForCallbacks = headersForCallbacks.Where(h => h.IsQueueHead).ToList();
                foreach (var kvp in _registeredCallbacks)
                {
                    // The in-flight check is repeated here because ids added earlier in this same
                    // pass are already in _messagesBeingReported.
                    var ids = queueHeadsForCallbacks.Where(h => h.DestinationAddress.Application.Cmp(kvp.Key) && !_messagesBeingReported.Contains(h.Id)).Select(h => h.Id);
                    var messages = _messageStorage.GetMessages(ids);
                    foreach (var msg in messages)
                    {
                        // GetMessages can hand back null entries, for example for a message
                        // deleted after its header was read; these are skipped with a warning.
                        if (msg == null)
                        {
                            _log.Warn("The message to make a callback for is null");
                            continue;
                        }

                        // The id is added before the thread starts, so the next pass skips this
                        // message even if the callback has not begun yet.
                        _messagesBeingReported.Add(msg.Header.Id);
                        MakeCallbackAsync(kvp.Value, msg);
                    }
                }

                return hasMessages;
            });
        }

        /// <summary>
        /// Each message gets its own thread, so a slow callback for one app does not block dispatch
        /// to others.
        /// </summary>
        private void MakeCallbackAsync(MessageReceivedDelegate callback, IMessage msg)
        {
            var callbackAppId = msg.Header.DestinationAddress.Application;
            var threadName = string.Format("MSG RCVD CLBK for APP ID: '{0}'", callbackAppId);
            var thread = new Thread(delegate()
                {
                    _log.Trace("{0}: Making a callback for message {1}", _currentPlatform, msg);
                    var reportedSuccessfully = false;
                    try
                    {
                        callback(msg);
                        reportedSuccessfully = true;
                    }
                    catch (Exception)
                    {
                        Sync.ExecuteSynchronized(() =>
                        {
                            if (IsDisposed)
                            {
                                return;
                            }

                            _messagesBeingReported.Remove(msg.Header.Id);
                        });
                    }

                    // After a successful callback the message is deleted from storage, and its
                    // delivery is marked only after that. The MessagesDeleted handler below then
                    // takes the id out of the in-flight list.
                    if (reportedSuccessfully)
                    {
                        _messageStorage.Delete(msg.Header.Id, true);
                        _messageDeliveryTracker.MarkAsDelivered(msg.Header.Id);
                    }

                    _log.Trace("{0}: MADE a callback for message {1}", _currentPlatform, msg);
                })
                {
                    IsBackground = true,
                    Name = threadName
                };

            thread.Start();
        }

        /// <summary>
        /// Taking the Sync lock and checking IsDisposed keeps the handler from setting the event
        /// after HandleDisposing has closed it and set it to null.
        /// </summary>
        private void MessageStorageMessagesInserted(object sender, MessageIdsEventArgs e)
        {
            Sync.ExecuteSynchronized(() =>
            {
                if (IsDisposed)
                {
                    return;
                }

                _messagesChangedEvent.Set();
            });
        }

        /// <summary>
        /// A status change can turn a header into Received, so it also triggers a rescan.
        /// </summary>
        private void MessageStorageMessagesStatusUpdated(object sender, MessageIdsEventArgs e)
        {
            Sync.ExecuteSynchronized(() =>
            {
                if (IsDisposed)
                {
                    return;
                }

                _messagesChangedEvent.Set();
            });
        }

        /// <summary>
        /// Deletion does not wake the serving thread; it only frees the ids, so a later scan may
        /// dispatch a message with the same id again.
        /// </summary>
        private void MessageStorageMessagesDeleted(object sender, MessageIdsEventArgs e)
        {
            Sync.ExecuteSynchronized(() =>
            {
                if (IsDisposed)
                {
                    return;
                }

                e.MessageIds.ToList().ForEach(id =>
                    {
                        _messagesBeingReported.Remove(id);
                    });
            });
        }
    }
}
