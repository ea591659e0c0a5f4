/*
 * Lazily builds the process-wide messaging stack: one shared message storage, delivery tracker,
 * broker, network state, connected-platforms service and message storage manager. Each is cached
 * in a static field under one reentrant SyncObject lock, so builders may call one another. The
 * storage manager is handed out as a proxy holding BuildMessageStorageManagerInner as a delegate;
 * that method assembles the connection, channel, platform, topology and transfer services and
 * returns a new manager each time it runs. Building the broker also registers it with
 * MessageBrokerBootstrapper and creates the local request receiver. GetExchangePort reads the TCP
 * exchange port from the entry assembly's config file.
 */
using System.IO;
using System.Reflection;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;
using Velledex.PlatformComm.Infrastructure.Messaging.Transfer;
using Velledex.PlatformComm.Requests;
using Velledex.InPlant.Common.Configurations;

namespace Velledex.PlatformComm.Host {
    public static class MessagingBootstrapper {
        #region Public methods

        /// <summary>
        /// Only the proxy is cached here. This call does not build the network stack itself;
        /// BuildMessageStorageManagerInner does that when invoked through the delegate.
        /// </summary>
        public static IMessageStorageManager BuildMessageStorageManager() {
            lock (SyncObject) {
                if (_messageStorageManager == null) {
                    _messageStorageManager = new MessageStorageManagerProxy(BuildMessageStorageManagerInner);
                }
                return _messageStorageManager;
            }
        }

        /// <summary>
        /// Tied to the local platform name. EnrollmentBootstrapper and the storage-manager builder
        /// both receive this one instance.
        /// </summary>
        public static MmfConnectedPlatformsService BuildMmfConnectedPlatformsService() {
            lock (SyncObject) {
                if (_connectedPlatformsService == null) {
                    _connectedPlatformsService = new MmfConnectedPlatformsService(
                        PlatformManager.LocalPlatformName);
                }
                return _connectedPlatformsService;
            }
        }

        public static INetworkState BuildNetworkState() {
            lock (SyncObject) {
                if (_networkState == null) {
                    _networkState = new NetworkState();
                }
                return _networkState;
            }
        }

        /// <summary>
        /// The tracker is given the storage-manager proxy, so this call can create the proxy first.
        /// Storage is the cached shared instance.
        /// </summary>
        public static IMessageDeliveryTracker BuildMessageDeliveryTracker() {
            lock (SyncObject) {
                if (_messageDeliveryTracker == null) {
                    _messageDeliveryTracker = new AsyncMessageDeliveryTracker(BuildMessageStorageManager(), 
                        BuildMessageStorage(), PlatformManager.LocalPlatformName);
                    Thread.Sleep(0);
                }
                return _messageDeliveryTracker;
            }
        }

        public static IMessageBrokerService BuildMessageBrokerService() {
            lock (SyncObject) {
                if (_messageBrokerService == null) {
                    // The tracker builder also calls BuildMessageStorage, and both calls return
                    // the same cached storage, so the broker and its tracker share it.
                    var messageStorage = BuildMessageStorage();
                    var messageDeliveryTracker = BuildMessageDeliveryTracker();
                    _messageBrokerService = new MessageBroker(messageStorage, messageDeliveryTracker, 
                        PlatformManager.LocalPlatformName);
                    // Registration happens once, inside the lock, when the broker is first built.
                    MessageBrokerBootstrapper.Register(_messageBrokerService);
                    // The local request receiver shares the broker's tracker and storage. It is
                    // kept only in a static field, which holds it for the life of the process.
                    _localRequestManagerReceiver = new LocalRequestManagerReceiver(
                        PlatformManager.LocalPlatformName, messageDeliveryTracker, messageStorage);
                    Thread.Sleep(0);
                }
                return _messageBrokerService;
            }
        }

        public static int GetExchangePort() {
            // The config path is just the entry assembly's file name plus ".config", with no
            // directory. AppConfigSettings resolves it against the application's base directory,
            // the executable's folder.
            string appConfigPath = Path.GetFileName(Assembly.GetEntryAssembly().Location) + ".config";
            var settings =
                new AppConfigSettings(
                    appConfigPath,
                    "0005D4DF-695D-0777-BD0D-967C4D8B6976"
                        );

            // Reads ExchangePort from the Platform section. The inner builder calls this each time
            // it runs, so the file is read again on every call.
            return settings.ReadValue<int>("Platform", "ExchangePort");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Not cached: every call builds a complete new connection stack and storage manager. The
        /// single instance handed out comes from the proxy field set in BuildMessageStorageManager.
        /// </summary>
        private static IMessageStorageManager BuildMessageStorageManagerInner() {
            lock (SyncObject) {
                var connectionManager = new CompositeConnectionManager();
                Thread.Sleep(0);
                var networkState = BuildNetworkState();
                Thread.Sleep(0);
                // Assigned before the TCP connection manager and the incoming listener below are
                // created.
                NetworkManager.ExchangePort = GetExchangePort();
                Thread.Sleep(0);
                var tcpConnectionManager = new CompositeTcpConnectionManager(networkState);
                Thread.Sleep(0);
                // The managers nest: the TCP composite joins the top-level composite, and the
                // incoming listener joins the TCP composite.
                connectionManager.AddManager(tcpConnectionManager);
                Thread.Sleep(0);
                tcpConnectionManager.AddManager(new AsyncIncomingTcpConnectionListiner(networkState));
                Thread.Sleep(0);

                var uploader = new PlatCommUploader();
                var usbConnectionManager = new EventDrivenUsbConnectionManager(uploader, new DeviceMonitor());
                // The uploader and the USB manager refer to each other. The uploader is created
                // first, so its UsbLinkStopList can only be set after the manager is built.
                uploader.UsbLinkStopList = usbConnectionManager;
                connectionManager.AddManager(usbConnectionManager);

                var channelManager = new ChannelManager(PlatformManager.LocalPlatformName, 
                    connectionManager, 50);
                Thread.Sleep(0);

                var connectionEstablisher = new CompositeConnectionEstablisher();
                Thread.Sleep(0);

                var connectedPlatformsService = BuildMmfConnectedPlatformsService();
                Thread.Sleep(0);

                // Uses the same MMF connected-platforms service that the final storage manager and
                // EnrollmentBootstrapper receive.
                var platformManager = new PlatformManager(channelManager, connectionEstablisher, connectedPlatformsService);
                Thread.Sleep(0);
                                                 
                var platformResolver = new DomainNamePlatformResolver();
                Thread.Sleep(0);

                var tcpConManagersController = new OutTcpConManagersController(
                    networkState, platformResolver, tcpConnectionManager);
                Thread.Sleep(0);
                
                connectionEstablisher.AddEstablisher(tcpConManagersController);
                Thread.Sleep(0);

                // The reporter needs the platform manager in its constructor, so the platform
                // manager receives the reporter afterward through SetTopologyReporter. The
                // reporter also joins the composite establisher after the TCP controller.
                var topologyReporter = new AsyncEventBasedTopologyReporter(platformManager, tcpConManagersController);
                Thread.Sleep(0);
                connectionEstablisher.AddEstablisher(topologyReporter);                                             
                Thread.Sleep(0);
                platformManager.SetTopologyReporter(topologyReporter);
                Thread.Sleep(0);

                var topologyAnalyzer = new TopologyAnalyzer(platformManager);
                Thread.Sleep(0);

                var messageTransferService = new MessageTransferService(platformManager, topologyAnalyzer);
                Thread.Sleep(0);

                // Storage and tracker are the cached shared instances, and the connected-platforms
                // service is the same one given to the platform manager above.
                var messageStorageManager = new EventDrivenMessageStorageManager(BuildMessageStorage(),
                                                                                 BuildMessageDeliveryTracker(),
                                                                                 messageTransferService,
                                                                                 connectedPlatformsService,
                                                                                 PlatformManager.LocalPlatformName,
                                                                                 20);
                Thread.Sleep(0);

                return messageStorageManager;
            }
        }

        /// <summary>
        /// Three layers: FastSqliteMessageStorage inside MessageStorage, inside
        /// QueuedMessageStorage for the local platform. The outer instance is the one shared by the
        /// tracker, broker, request receiver and storage manager.
        /// </summary>
        private static IMessageStorage BuildMessageStorage() {
            lock (SyncObject) {
                if (_messageStorage == null) {
                    var storage = new FastSqliteMessageStorage();
                    _messageStorage = new QueuedMessageStorage(new MessageStorage(storage),
                                                               PlatformManager.LocalPlatformName);
                    Thread.Sleep(0);
                }
                return _messageStorage;
            }
        }
        #endregion

        #region Fields
        private static readonly object SyncObject = new object();
        private static IMessageBrokerService _messageBrokerService;
        private static IMessageStorageManager _messageStorageManager;
        private static IMessageStorage _messageStorage;
        private static IMessageDeliveryTracker _messageDeliveryTracker;
        private static LocalRequestManagerReceiver _localRequestManagerReceiver;
        private static INetworkState _networkState;
        private static MmfConnectedPlatformsService _connectedPlatformsService;
        #endregion
    }
}
