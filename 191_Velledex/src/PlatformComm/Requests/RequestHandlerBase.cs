/*
 * Base class for request handlers that receive messages for one application id through a message
 * broker. The constructor checks its arguments, creates a named lock for that id and fails if the
 * lock cannot be created. It then optionally ensures PlatComm is running, resolves the broker and
 * can call Start at once. Start registers HandleMessageInternal and HandleMessageDelivery with the
 * broker, and incoming messages must pass the subclass's task check before HandleMessage sees
 * them. Disposal unregisters both callbacks, removes the broker, and releases the launcher and
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Interfaces;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Requests
{
    public abstract class RequestHandlerBase : IDisposable
    {
        /// <summary>
        /// Suffixes added to a topic tag to build a task name; the static IsMessageTaskSupported
        /// compares a message task with each tag followed by each given suffix.
        /// </summary>
        internal const string TaskBegin = "_REQUEST_BEGIN";
        internal const string TaskEnd = "_REQUEST_END";
        internal const string TaskPause = "_REQUEST_PAUSE";
        internal const string TaskCancel = "_REQUEST_CANCEL";
        internal const string TaskResume = "_REQUEST_RESUME";
        internal const string TaskStateChanged = "_REQUEST_STATE_CHANGED";

        /// <summary>
        /// Formatted with the application id to name the handler lock, so an id "X" yields
        /// "REQUEST_HANDLER_X".
        /// </summary>
        private const string RequestHandlerMutexNamePattern = "REQUEST_HANDLER_{0}";

        /// <summary>
        /// Guards DisposeInternal so its release steps run at most once, even when it is called
        /// from several threads.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly IPlatCommLauncher _launcher = new PlatCommLauncher();
        /// <summary>
        /// Held for the handler's whole life; it is released only when construction fails or in
        /// DisposeInternal.
        /// </summary>
        private readonly IDisposable _requestHandlerLock;
        protected readonly ILog Log= LogManager.Logger;

        internal readonly IEnumerable<Topic<string>> SupportedTopics;
        internal readonly EndPoint LocalEndPoint;
        internal IMessageBroker MessageBroker;


        private bool _disposed;
        /// <summary>
        /// Set before the broker registrations in Start, so a second Start call throws even if the
        /// first registration threw.
        /// </summary>
        private bool _isStarted;

        internal RequestHandlerBase(EndPoint localEndPoint, IEnumerable<Topic<string>> supportedTopics, bool launchPlatComm, bool autoStart)
        {
            if (localEndPoint == null)
            {
                throw new ArgumentNullException("localEndPoint");
            }

            if (supportedTopics == null)
            {
                throw new ArgumentNullException("supportedTopics");
            }

            LocalEndPoint = localEndPoint;
            SupportedTopics = supportedTopics;

            var lockName = string.Format(RequestHandlerMutexNamePattern, LocalEndPoint.Application.Id);
            if (!NamedLock.TryCreate(lockName, out _requestHandlerLock))
            {
                var message = string.Format("Another request handler with the same name already exists: {0}", LocalEndPoint.Application.Id);
                Log.Error(message);
                throw new InvalidOperationException(message);
            }

            // If launching or resolving the broker throws, the lock taken above is released before
            // rethrowing, so this failed instance does not keep holding the name.
            try
            {
                if (launchPlatComm)
                {
                    EnsurePlatCommRunning();
                }

                MessageBroker = MessageBrokerBootstrapper.Resolve(LocalEndPoint.Application.Id);
            }
            catch
            {
                _requestHandlerLock.Dispose();
                throw;
            }

            // Start runs only after the broker is resolved, because it registers the callbacks on
            // that broker.
            if (autoStart)
            {
                Start();
            }
        }

        /// <summary>
        /// Called only for messages whose task passed IsMessageTaskSupported in
        /// HandleMessageInternal.
        /// </summary>
        protected internal abstract void HandleMessage(IMessage message);

        /// <summary>
        /// Registered with the broker in Start for delivery results of this application id.
        /// </summary>
        protected internal abstract void HandleMessageDelivery(string messageId, MessageDeliveryResult deliveryResult);

        protected static MessageDeliveryConnectionType SelectConnectionType(RequestDeliveryConnectionType connectionType)
        {
            // Each request flag is copied to its matching message flag one by one, so no numeric
            // values are assumed to match. Example: Usb | TcpWiFi maps to Usb | TcpWiFi, and no
            // flags give 0.
            MessageDeliveryConnectionType result = 0;

            if ((connectionType & RequestDeliveryConnectionType.Usb) != 0)
                result |= MessageDeliveryConnectionType.Usb;

            if ((connectionType & RequestDeliveryConnectionType.Serial) != 0)
                result |= MessageDeliveryConnectionType.Serial;

            if ((connectionType & RequestDeliveryConnectionType.TcpEthernet) != 0)
                result |= MessageDeliveryConnectionType.TcpEthernet;

            if ((connectionType & RequestDeliveryConnectionType.TcpWiFi) != 0)
                result |= MessageDeliveryConnectionType.TcpWiFi;

            if ((connectionType & RequestDeliveryConnectionType.TcpCellular) != 0)
                result |= MessageDeliveryConnectionType.TcpCellular;

            if ((connectionType & RequestDeliveryConnectionType.TcpBluetooth) != 0)
                result |= MessageDeliveryConnectionType.TcpBluetooth;

            return result;
        }

        /// <summary>
        /// Reliable and Queued map to their message counterparts; every other value gives
        /// MessageDeliveryType.None.
        /// </summary>
        protected static MessageDeliveryType ConvertToMessageDeliveryType(RequestDeliveryType deliveryType)
        {
            switch (deliveryType)
            {
                case RequestDeliveryType.Reliable:
                    return MessageDeliveryType.Reliable;
                case RequestDeliveryType.Queued:
                    return MessageDeliveryType.Queued;
                default:
                    return MessageDeliveryType.None;
            }
        }

        public void Dispose()
        {
            DisposeInternal();
        }

        /// <summary>
        /// Only TimeoutException is caught and logged, so a timed-out unregister still lets the
        /// launcher and lock be released and the handler be marked disposed.
        /// </summary>
        protected internal virtual void DisposeInternal()
        {
            lock (_syncRoot)
            {
                if (!_disposed)
                {
                    try
                    {
                        MessageBroker.UnregisterForMessageReceiving(LocalEndPoint.Application.Id);
                        MessageBroker.UnregisterForMessageDelivering(LocalEndPoint.Application.Id);
                        MessageBrokerBootstrapper.Remove(MessageBroker);
                    }
                    catch (TimeoutException ex)
                    {
                        Log.Error(ex.Message);
                    }

                    _launcher.Dispose();
                    _requestHandlerLock.Dispose();
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Tags are compared ordinally and ignoring case, so "Update" matches "UPDATE".
        /// </summary>
        protected internal bool IsTopicSupported(Topic<string> topic)
        {
            if (topic == null)
            {
                throw new ArgumentNullException("topic");
            }

            return SupportedTopics.Any(t => string.Compare(t.Tag, topic.Tag, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Subclasses decide which message tasks reach HandleMessage, and can use the overload
        /// below with their own suffix list.
        /// </summary>
        protected internal abstract bool IsMessageTaskSupported(IMessage message);

        protected internal bool IsMessageTaskSupported(IMessage message, List<string> supportedPostfixes)
        {
            return IsMessageTaskSupported(message.Header, SupportedTopics, supportedPostfixes);
        }

        /// <summary>
        /// Example: with the tag "Update" and the suffixes TaskBegin and TaskEnd, the task
        /// "update_request_end" matches. Empty topic or suffix lists always give false.
        /// </summary>
        internal static bool IsMessageTaskSupported(MessageHeader messageHeader, IEnumerable<Topic<string>> supportedTopics, List<string> supportedPostfixes)
        {
            foreach (var topic in supportedTopics)
            {
                foreach (var postfix in supportedPostfixes)
                {
                    if (string.Compare(messageHeader.Task, topic.Tag + postfix, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Skips the launcher when MessageBrokerBootstrapper reports this process as the PlatComm
        /// host.
        /// </summary>
        protected void EnsurePlatCommRunning()
        {
            if (!MessageBrokerBootstrapper.PlatCommHost)
            {
                _launcher.EnsureExists();
            }
        }

        /// <summary>
        /// May be called only once per instance; the constructor calls it itself when autoStart is
        /// true.
        /// </summary>
        protected void Start()
        {
            if (_isStarted)
            {
                throw new InvalidOperationException("Waiting message thread has already launched");
            }
            _isStarted = true;

            MessageBroker.RegisterForMessageReceiving(LocalEndPoint.Application.Id, HandleMessageInternal);
            MessageBroker.RegisterForMessageDelivering(LocalEndPoint.Application.Id, HandleMessageDelivery);
        }

        /// <summary>
        /// A null message throws; a message with an unsupported task is logged by its task and id
        /// and then dropped.
        /// </summary>
        private void HandleMessageInternal(IMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (IsMessageTaskSupported(message))
            {
                HandleMessage(message);
            }
            else
            {
                Log.Error("Task {0} from message {1} is not supported", message.Header.Task, message.Header.Id);
            }
        }
    }
}
