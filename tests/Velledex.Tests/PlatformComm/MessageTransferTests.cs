using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Messaging.Transfer;
using Xunit;

namespace Velledex.Tests.PlatformComm
{
    /// <summary>
    /// Two platforms in one process, joined over TCP on this machine as the PlatformComm host joins
    /// them (MessagingBootstrapper): each listens on its exchange port, and the one that connects
    /// asks for the other by its name, which its outgoing connection controller resolves
    /// (LoopbackResolver) to this machine on the exchange port.
    /// </summary>
    public class MessageTransferTests
    {
        [Fact]
        public void AMessageToAnUnknownPlatformIsNotSent()
        {
            var side = new Side("A", FreePort());
            try
            {
                var message = new Message { Body = "hello" };
                message.Header.DestinationAddress = new Address { Server = "NOWHERE", Application = "RECEIVER" };
                message.Header.EnsureIdExist();

                Assert.Null(side.Transfer.Send(message));
            }
            finally
            {
                side.Transfer.Dispose();
            }
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static bool WaitFor(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < end)
            {
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// One platform's network side as MessagingBootstrapper.BuildMessageStorageManagerInner
        /// builds it, with its listener on the given port set as the exchange port (the last side
        /// built sets the port the others connect to). Replaced: the shared-memory
        /// connected-platforms service, which needs Windows, and the name resolver, as the host's
        /// DomainNamePlatformResolver leaves out the loopback addresses that are all a test may reach.
        /// </summary>
        internal sealed class Side
        {
            public Side(string name, int port)
            {
                Name = name;
                var networkState = new NetworkState();
                NetworkManager.ExchangePort = port;
                var connectionManager = new CompositeConnectionManager();
                var tcpConnectionManager = new CompositeTcpConnectionManager(networkState);
                connectionManager.AddManager(tcpConnectionManager);
                tcpConnectionManager.AddManager(new AsyncIncomingTcpConnectionListiner(networkState));
                var uploader = new PlatCommUploader();
                var usbConnectionManager = new EventDrivenUsbConnectionManager(uploader, new DeviceMonitor());
                uploader.UsbLinkStopList = usbConnectionManager;
                connectionManager.AddManager(usbConnectionManager);
                var connectionEstablisher = new CompositeConnectionEstablisher();
                Service = new ReportedPlatforms();
                Platforms = new PlatformManager(new ChannelManager(name, connectionManager, 50), connectionEstablisher, Service);
                var tcpConManagersController = new OutTcpConManagersController(networkState, new LoopbackResolver(), tcpConnectionManager);
                connectionEstablisher.AddEstablisher(tcpConManagersController);
                var topologyReporter = new AsyncEventBasedTopologyReporter(Platforms, tcpConManagersController);
                connectionEstablisher.AddEstablisher(topologyReporter);
                Platforms.SetTopologyReporter(topologyReporter);
                Transfer = new MessageTransferService(Platforms, new TopologyAnalyzer(Platforms));
            }

            public string Name { get; private set; }

            public ReportedPlatforms Service { get; private set; }

            public PlatformManager Platforms { get; private set; }

            public MessageTransferService Transfer { get; private set; }
        }

        /// <summary>
        /// Resolves every platform name to this machine's loopback address on the exchange port.
        /// </summary>
        internal sealed class LoopbackResolver : IPlatformResolver
        {
            public IEnumerable<IpEndPoint> ResolvePlatformIp(string platformName)
            {
                return new[] { new IpEndPoint("127.0.0.1", NetworkManager.ExchangePort) };
            }
        }

        /// <summary>
        /// Records what the platform manager reports; the host's shared-memory service needs
        /// Windows.
        /// </summary>
        internal sealed class ReportedPlatforms : IConnectedPlatformsService
        {
            public readonly List<PlatformInfo[]> Reports = new List<PlatformInfo[]>();

            public event EventHandler<ClientSubscriptionChangedEventArgs> ClientSubscriptionChanged;

            public bool Has(string name)
            {
                lock (Reports) return Reports.Any(r => r.Any(i => i.Name == name && i.PlatformType == PlatformType.Pc));
            }

            public void Report(IEnumerable<PlatformInfo> platformInfos)
            {
                lock (Reports) Reports.Add(platformInfos.ToArray());
            }

            public void Dispose()
            {
            }
        }
    }
}
