using System;
using System.Collections.Generic;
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
