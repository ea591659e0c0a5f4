using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;
using Velledex.PlatformComm.Infrastructure.Messaging.Transfer;
using Xunit;

namespace Velledex.Tests.PlatformComm
{
    /// <summary>
    /// Two hosts as the PlatformComm host builds them: SQLite storage, delivery tracker, message
    /// broker and the storage manager over the transfer service, joined over TCP on this machine
    /// by the host's own listener and outgoing connections (MessageTransferTests.Side).
    /// </summary>
    public class MessagingTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "messaging-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void AnApplicationMessageIsDeliveredToTheOtherHostAndReported()
        {
            var sideA = new MessageTransferTests.Side("A", MessageTransferTests.FreePort());
            var hostB = new Host(Path.Combine(_folder, "b.db"), new MessageTransferTests.Side("B", MessageTransferTests.FreePort()));
            var hostA = new Host(Path.Combine(_folder, "a.db"), sideA);
            try
            {
                sideA.Transfer.RequestForConnection("B");
                var received = new List<IMessage>();
                var results = new List<MessageDeliveryResult>();
                hostB.Broker.RegisterForMessageReceiving("RECEIVER", m => { lock (received) received.Add(m); });
                hostA.Broker.RegisterForMessageDelivering("SENDER", (id, result) => { lock (results) results.Add(result); });

                var message = MessageStorageTests.NewMessage("A", "B", "hello");
                hostA.Broker.Send(message);

                Assert.True(MessageTransferTests.WaitFor(() => { lock (received) return received.Count == 1; }));
                Assert.Equal("hello", received[0].Body);
                Assert.Equal(message.Header.Id, received[0].Header.Id);
                Assert.True(MessageTransferTests.WaitFor(() => { lock (results) return results.Count == 1; }));
                Assert.Equal(MessageDeliveryResult.Delivered, results[0]);
                Assert.True(MessageTransferTests.WaitFor(() => sideA.Service.Has("B")));
                Assert.True(MessageTransferTests.WaitFor(() => !hostA.Storage.GetHeaders().Any() && !hostB.Storage.GetHeaders().Any()));
            }
            finally
            {
                hostB.Dispose();
                hostA.Dispose();
            }
        }

        internal sealed class Host : IDisposable
        {
            private readonly MessageStorageManagerProxy _storageManager;

            /// <summary>
            /// As in the host, the storage manager is built once the lock is free, after the
            /// tracker that needs its proxy.
            /// </summary>
            public Host(string file, MessageTransferTests.Side side)
            {
                var name = side.Name;
                var sync = new object();
                lock (sync)
                {
                    Storage = new QueuedMessageStorage(new MessageStorage(new FastSqliteMessageStorage(file)), name);
                    MessageDeliveryTracker tracker = null;
                    _storageManager = new MessageStorageManagerProxy(() =>
                    {
                        lock (sync)
                            return new EventDrivenMessageStorageManager(Storage, tracker, side.Transfer, side.Service, name, 20);
                    });
                    tracker = new MessageDeliveryTracker(_storageManager, Storage, name);
                    Broker = new MessageBroker(Storage, tracker, name);
                }
            }

            public IMessageStorage Storage { get; private set; }

            public MessageBroker Broker { get; private set; }

            public void Dispose()
            {
                Broker.Dispose();
                _storageManager.Dispose();
            }
        }
    }
}
