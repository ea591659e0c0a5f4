/*
 * Sets up a message broker in either host or client mode for the process. Register wraps the
 * supplied broker in a QueuedMessageBroker that uses a shared QueuedLock, marks the process as
 * host, and returns a MessageBrokerAdapter. Resolve hands back that same broker when hosting.
 * Otherwise it builds a new MessageBrokerClient for the given application id, wrapped in a
 * QueuedMessageBrokerClient. The sender and receiver factories and the two callback queue
 * processors are created once in the static constructor and shared by every adapter and client.
 */
using System;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.FactoryImplementations;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public static class MessageBrokerBootstrapper
    {       
        /// <summary>
        /// The single fixed id given to the adapter and to every client, so both sides agree on it.
        /// </summary>
        private static readonly string _BootstrapperAppId;
        private static readonly object _SyncObject;
        private static readonly IObjectSenderFactory _ObjectSenderFactory;       
        private static readonly IObjectReceiverFactory _ObjectReceiverFactory;

        private static IMessageBroker _messageBroker;
        
        private static bool _platCommHost;

        private static readonly QueuedLock QueuedLocker;
        /// <summary>
        /// These two processors are shared by every client that Resolve builds, not created per
        /// client.
        /// </summary>
        private static readonly QueueProcessorBase<Action> RequestCallbackQueueProcessor;
        private static readonly QueueProcessorBase<Action> ResponseQueueProcessor;

        static MessageBrokerBootstrapper()
        {           
            _BootstrapperAppId = "MESSAGING";
            _SyncObject = new object();

            QueuedLocker = new QueuedLock();

            // Outgoing objects pass through a queueing layer, then binary serialization, then
            // memory-mapped data transfer.
            _ObjectSenderFactory = new QueuedObjectSenderFactory(new BinaryObjectSenderFactory(new MmfDataSenderFactory()));
            _ObjectReceiverFactory = new BinaryObjectReceiverFactory(new QueuedMmfDataReceiverFactory());            

            RequestCallbackQueueProcessor = new CallbackQueueProcessor();
            ResponseQueueProcessor = new CallbackQueueProcessor();
        }

        public static bool PlatCommHost => _platCommHost;

        public static object Register(IMessageBroker messageBroker)
        {
            if (messageBroker == null) throw new ArgumentNullException("messageBroker");
            // Register succeeds only once per process: nothing here clears _messageBroker, so a
            // later call throws even after Unregister.
            if (_messageBroker != null) throw new InvalidOperationException("Second call to the PublishMessageBroker");
            lock (_SyncObject)
            {
                _messageBroker = new QueuedMessageBroker(messageBroker, QueuedLocker);               
                _platCommHost = true;
            }

            return Register(_messageBroker, _BootstrapperAppId);
        }

        /// <summary>
        /// Accepts only the object Register returned; anything else fails the cast with
        /// InvalidCastException.
        /// </summary>
        public static void Unregister(object serviceInstance)
        {
            ((MessageBrokerAdapter)serviceInstance).Dispose();
        }

        public static IMessageBroker Resolve(string applicationId)
        {
            return Resolve(applicationId, _BootstrapperAppId);
        }

        public static void Remove(IMessageBroker messageBroker)
        {
            // In host mode the broker from Resolve is the shared registered one and is left alone;
            // in client mode only QueuedMessageBrokerClient instances are disposed and any other
            // type is ignored.
            if (!_platCommHost)
            {
                var mbClient = messageBroker as QueuedMessageBrokerClient;
                mbClient?.Dispose();
            }            
        }

        private static object Register(IMessageBroker messageBroker, string bootstrapperAppId)
        {
            return new MessageBrokerAdapter(messageBroker,
                                  bootstrapperAppId,
                                  _ObjectReceiverFactory,
                                  new ClientDelegatesFactory(_ObjectSenderFactory));
        }

        private static IMessageBroker Resolve(string applicationId, string bootstrapperAppId)
        {

            // Host mode is checked first, so a host never creates a client whatever applicationId
            // is passed.
            if (_platCommHost) return GetLocalMessageBroker();

            IMessageBrokerClient mbClient = new MessageBrokerClient(applicationId, bootstrapperAppId, _ObjectSenderFactory, _ObjectReceiverFactory);            

            lock (_SyncObject)
            {
                return new QueuedMessageBrokerClient(mbClient, RequestCallbackQueueProcessor, ResponseQueueProcessor);
            }       
        }

        private static IMessageBroker GetLocalMessageBroker()
        {
            lock (_SyncObject)
            {
                // Throws if the host flag is set while no broker has been stored.
                if (_messageBroker == null) throw new InvalidOperationException("Message broker can not be null in PlatCommHost");

                return _messageBroker;
            }
        }
    }
}
