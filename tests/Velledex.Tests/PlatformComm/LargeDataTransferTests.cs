using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Xunit;

namespace Velledex.Tests.PlatformComm
{
    /// <summary>
    /// The large data transfer's requests and answers through a host's message broker: the file
    /// server over its folder and the messaging-based transfer protocol of the client.
    /// </summary>
    public class LargeDataTransferTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ldtserver-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheServerAnswersWithTheDescriptorTheBlocksAndItsErrors()
        {
            var outgoing = Path.Combine(_folder, "outgoing");
            Directory.CreateDirectory(outgoing);
            var content = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(outgoing, "file.bin"), content);
            var host = new MessagingTests.Host(Path.Combine(_folder, "messages.db"),
                new MessageTransferTests.Side("A", MessageTransferTests.FreePort()));
            var server = new ServerFactory().BuidServer(outgoing, "LDT_FILE_SERVER", host.Broker, 0);
            var protocol = new MessagingBasedTransferProtocolSubsystem(host.Broker, "A", "LDT");
            var events = new List<EventArgs>();
            protocol.DataDescriptorAvailable += (s, e) => { lock (events) events.Add(e); };
            protocol.DataBlockAvailable += (s, e) => { lock (events) events.Add(e); };
            protocol.TransferExceptionOccurred += (s, e) => { lock (events) events.Add(e); };
            try
            {
                Assert.True(server.Start());
                protocol.ResumeEvents();
                string requestId;

                protocol.RequestDataDescriptor("A", "LDT_FILE_SERVER", "file.bin", out requestId, MessageDeliveryVerificationType.None);
                var descriptor = Next<DataDescriptorAvailableEventArgs>(events);
                Assert.Equal(requestId, descriptor.CorrespondingRequestId);
                Assert.Equal("A", descriptor.DataId.SourceServer);
                Assert.Equal("file.bin", descriptor.Descriptor.Name);
                Assert.Equal(100, descriptor.Descriptor.Size);

                protocol.RequestDataBlock("A", "LDT_FILE_SERVER", "file.bin", 10, 20, out requestId, MessageDeliveryVerificationType.None);
                var block = Next<DataBlockAvailableEventArgs>(events);
                Assert.Equal("file.bin", block.DataId.Id);
                Assert.Equal(10, block.Offset);
                Assert.Equal(content.Skip(10).Take(20), block.DataBlock);

                protocol.RequestDataBlock("A", "LDT_FILE_SERVER", "file.bin", 90, 20, out requestId, MessageDeliveryVerificationType.None);
                var error = Next<TransferExceptionEventArgs>(events);
                Assert.Equal("file.bin", error.DataId.Id);
                Assert.IsType<ArgumentException>(error.Exception);
            }
            finally
            {
                protocol.Dispose();
                server.Dispose();
                host.Dispose();
            }
        }

        private static T Next<T>(List<EventArgs> events) where T : EventArgs
        {
            Assert.True(MessageTransferTests.WaitFor(() => { lock (events) return events.Count == 1; }));
            lock (events)
            {
                var next = Assert.IsType<T>(events[0]);
                events.Clear();
                return next;
            }
        }
    }
}
