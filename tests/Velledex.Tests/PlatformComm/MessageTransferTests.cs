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
    /// Two platforms in one process, joined over TCP on 127.0.0.1 as the PlatformComm host joins
    /// them: connection managers, channel managers with their name pings, platform managers and
    /// message transfer services.
    /// </summary>
    public class MessageTransferTests
    {
        [Fact]
        public void AMessageSentByOnePlatformArrivesAtTheOther()
        {
            int port = FreePort();
            var received = new List<MessageReceivedEventArgs>();
            var listening = new Side("A", new IncomingTcpConnectionManager(port));
            var connecting = new Side("B", new OutgoingTcpConnectionManager(new NetworkState(), "127.0.0.1", port));
            try
            {
                listening.Transfer.MessageReceived += (s, e) => { lock (received) received.Add(e); };
                listening.Transfer.StartMessageManagement();
                connecting.Transfer.StartMessageManagement();

                Assert.True(WaitFor(() => connecting.Platforms.Platforms.Any(p => p.Name == "A")
                    && listening.Platforms.Platforms.Any(p => p.Name == "B")));
                Assert.True(WaitFor(() => connecting.Service.Has("A")));

                var message = new Message { Body = "hello" };
                message.Header.Type = MessageType.Request;
                message.Header.Task = "Greeting";
                message.Header.SourceAddress = new Address { Server = "B", Application = "SENDER" };
                message.Header.DestinationAddress = new Address { Server = "A", Application = "RECEIVER" };
                message.Header.EnsureIdExist();
                Assert.NotNull(connecting.Transfer.Send(message));

                Assert.True(WaitFor(() => { lock (received) return received.Count == 1; }));
                var arrived = received[0];
                Assert.Equal("B", arrived.PlatformName);
                Assert.Equal("hello", arrived.Message.Body);
                Assert.Equal(message.Header.Id, arrived.Message.Header.Id);
                Assert.Equal("RECEIVER", arrived.Message.Header.DestinationAddress.Application);

                var confirmations = new List<MessageConfirmationReceivedEventArgs>();
                connecting.Transfer.MessageConfirmationReceived += (s, e) => { lock (confirmations) confirmations.Add(e); };
                Assert.NotNull(listening.Transfer.ConfirmReceiving("B", message.Header.Id, ConfirmationType.Delivered));
                Assert.True(WaitFor(() => { lock (confirmations) return confirmations.Count == 1; }));
                Assert.Equal(message.Header.Id, confirmations[0].MessageId);
                Assert.Equal(ConfirmationType.Delivered, confirmations[0].ConfirmationType);
                Assert.Equal("A", confirmations[0].PlatformName);
            }
            finally
            {
                connecting.Transfer.Dispose();
                listening.Transfer.Dispose();
            }
        }

        [Fact]
        public void AMessageToAnUnknownPlatformIsNotSent()
        {
            var side = new Side("A", new IncomingTcpConnectionManager(FreePort()));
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

        internal sealed class Side
        {
            public Side(string name, IConnectionManager connectionManager)
            {
                Name = name;
                Service = new ReportedPlatforms();
                Platforms = new PlatformManager(new ChannelManager(name, connectionManager, 5),
                    new CompositeConnectionEstablisher(), Service);
                Transfer = new MessageTransferService(Platforms, new TopologyAnalyzer(Platforms));
            }

            public string Name { get; private set; }

            public ReportedPlatforms Service { get; private set; }

            public PlatformManager Platforms { get; private set; }

            public MessageTransferService Transfer { get; private set; }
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
