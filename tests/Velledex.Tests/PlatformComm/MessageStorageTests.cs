using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;
using Xunit;

namespace Velledex.Tests.PlatformComm
{
    public class MessageStorageTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "msgstore-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The host's chain: queue order over the in-memory cache over the SQLite file.
        /// </summary>
        [Fact]
        public void StoredMessagesAreReadBackInQueueOrderAfterAReopen()
        {
            var file = Path.Combine(_folder, "messages.db");
            var first = NewMessage("A", "B", "first");
            var second = NewMessage("A", "B", new byte[] { 1, 2, 3 });
            var storage = OpenHostStorage(file);
            storage.Insert(first);
            storage.Insert(second);
            storage.Dispose();

            storage = OpenHostStorage(file);
            try
            {
                var messages = storage.GetMessages(new[] { first.Header.Id, second.Header.Id }).ToList();
                Assert.Equal("first", messages.Single(m => m.Header.Id == first.Header.Id).Body);
                Assert.Equal(new byte[] { 1, 2, 3 }, messages.Single(m => m.Header.Id == second.Header.Id).Body);
                var headers = storage.GetHeaders().ToList();
                Assert.Equal(MessageStatus.Sent, headers.Single(h => h.Id == first.Header.Id).Status);
                Assert.Equal(first.Header.Id, headers.Single(h => h.IsQueueHead).Id);

                storage.Delete(first.Header.Id);
                Assert.Equal(second.Header.Id, storage.GetHeaders().Single(h => h.IsQueueHead).Id);

                storage.UpdateMessageStatus(second.Header.Id, MessageStatus.Delivered);
            }
            finally
            {
                storage.Dispose();
            }

            storage = OpenHostStorage(file);
            try
            {
                Assert.Equal(MessageStatus.Delivered, storage.GetHeaders().Single().Status);
            }
            finally
            {
                storage.Dispose();
            }
        }

        [Fact]
        public void TheBufferedStorageWritesInTheBackgroundAndReports()
        {
            var storage = new BufferedMessageStorage(new SqliteMessageStorage(Path.Combine(_folder, "buffered.db")));
            var inserted = new List<string>();
            var deleted = new List<string>();
            storage.MessagesInserted += (s, e) => { lock (inserted) inserted.AddRange(e.MessageIds); };
            storage.MessagesDeleted += (s, e) => { lock (deleted) deleted.AddRange(e.MessageIds); };
            try
            {
                var message = NewMessage("A", "B", "buffered");
                storage.Insert(message);
                Assert.True(MessageTransferTests.WaitFor(() => { lock (inserted) return inserted.Contains(message.Header.Id); }));
                Assert.Equal("buffered", storage.GetMessages(new[] { message.Header.Id }).Single().Body);

                storage.Delete(message.Header.Id);
                Assert.True(MessageTransferTests.WaitFor(() => { lock (deleted) return deleted.Contains(message.Header.Id); }));
                Assert.Empty(storage.GetHeaders());
            }
            finally
            {
                storage.Dispose();
            }
        }

        /// <summary>
        /// Over the memory threshold the messages held in RAM move to the persistable storage.
        /// </summary>
        [Fact]
        public void TheHybridStorageMovesMessagesOutOfRamOverTheThreshold()
        {
            var ram = new FastSqliteMessageStorage(Path.Combine(_folder, "ram.db"));
            var persistable = new FastSqliteMessageStorage(Path.Combine(_folder, "persistable.db"));
            var memory = new Memory();
            var storage = new HybridMessageStorage(memory, 1000, ram, persistable);
            try
            {
                var first = NewMessage("A", "B", "in ram");
                storage.Insert(first);
                Assert.Single(ram.GetHeaders());

                memory.Consumed = 2000;
                var second = NewMessage("A", "B", "to disk");
                storage.Insert(second);

                Assert.Empty(ram.GetHeaders());
                Assert.Equal(2, persistable.GetHeaders().Count());

                // Still over the threshold, a read hands out only what fits in the freed memory.
                Assert.Single(storage.GetMessages(new[] { first.Header.Id, second.Header.Id }));
                memory.Consumed = 0;
                Assert.Equal(new[] { "in ram", "to disk" },
                    storage.GetMessages(new[] { first.Header.Id, second.Header.Id }).Select(m => (string)m.Body).OrderBy(b => b));
            }
            finally
            {
                storage.Dispose();
            }
        }

        private static IMessageStorage OpenHostStorage(string file)
        {
            return new QueuedMessageStorage(new MessageStorage(new FastSqliteMessageStorage(file)), "A");
        }

        internal static Message NewMessage(string source, string destination, object body)
        {
            var message = new Message { Body = body };
            message.Header.Type = MessageType.Request;
            message.Header.Status = MessageStatus.Sent;
            message.Header.SourceAddress = new Address { Server = source, Application = "SENDER" };
            message.Header.DestinationAddress = new Address { Server = destination, Application = "RECEIVER" };
            message.Header.EnsureIdExist();
            return message;
        }

        private sealed class Memory : IMemoryConsumption
        {
            public int Consumed;

            public int GetConsumedMemory()
            {
                return Consumed;
            }
        }
    }
}
