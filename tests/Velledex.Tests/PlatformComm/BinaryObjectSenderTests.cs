using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TalraZo.System.Runtime.Serialization;
using TalraZo.System.Runtime.Serialization.Surrogates.Binary;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Xunit;

namespace Velledex.Tests.PlatformComm
{
    public class BinaryObjectSenderTests
    {
        /// <summary>
        /// The serialization library checks its signed license before its first formatter; this
        /// build holds none, so nothing is sent.
        /// </summary>
        [Fact]
        public void NothingIsSentWithoutTheSerializationLicense()
        {
            var dataSender = new RecordingDataSender();
            var sender = new BinaryObjectSender(dataSender);

            var refused = Assert.Throws<TypeInitializationException>(() => sender.Send("hello"));
            Assert.Equal("System.LicenseReader", refused.TypeName);
            Assert.Empty(dataSender.Sent);
        }

        [Fact]
        public void HashtableSurrogate_keeps_the_key_comparer_and_still_reads_tables_written_without_one()
        {
            // The surrogate reads .NET Framework's private bucket array, which Mono calls _buckets.
            FieldInfo buckets = typeof(HashtableSerializationSurrogate).GetField("bucketsField", BindingFlags.Static | BindingFlags.NonPublic);
            if (buckets.GetValue(null) == null)
                buckets.SetValue(null, typeof(Hashtable).GetField("_buckets", BindingFlags.Instance | BindingFlags.NonPublic));
            var surrogate = new HashtableSerializationSurrogate();
            var info = new SerializationInfo(typeof(Hashtable), new FormatterConverter());
            ((ISerializationSurrogate)surrogate).GetObjectData(new Hashtable(StringComparer.OrdinalIgnoreCase) { { "Key", 1 } }, info, new StreamingContext(StreamingContextStates.All));
            Assert.Equal(1, ReadTable(surrogate, info)["KEY"]);

            // What the surrogate wrote before it kept the comparer: version 0 and no comparer.
            var old = new SerializationInfo(typeof(Hashtable), new FormatterConverter());
            old.AddValue("Version", 0, typeof(int));
            old.AddValue("Keys", new object[] { "Key" }, typeof(object[]));
            old.AddValue("Values", new object[] { 1 }, typeof(object[]));
            old.AddValue("HashSize", 3);
            Hashtable oldTable = ReadTable(surrogate, old);
            Assert.Equal(1, oldTable["Key"]);
            Assert.Null(oldTable["KEY"]);
        }

        private static Hashtable ReadTable(HashtableSerializationSurrogate surrogate, SerializationInfo info)
        {
            var table = new Hashtable();
            ((IDeserializationCallback)new DeserializationCallbackContext(table, info, new StreamingContext(StreamingContextStates.All), surrogate)).OnDeserialization(null);
            return table;
        }

        private sealed class RecordingDataSender : DisposableResourceBase, IDataSender
        {
            public readonly List<byte[]> Sent = new List<byte[]>();

            public RecordingDataSender()
            {
                Sync.FinishInitialization();
            }

            public void Send(byte[] data)
            {
                Sent.Add(data);
            }

            protected override void HandleDisposing()
            {
            }
        }
    }
}
