using System;
using System.IO;
using System.Text;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Messaging.Transfer;
using Xunit;

namespace Velledex.Tests.PlatformComm
{
    public class MessageChecksumTests
    {
        [Fact]
        public void AVerifiedMessageWithAChangedByteIsRefused()
        {
            var message = new Message { Body = new byte[] { 1, 2, 3 } };
            message.Header.VerificationType = MessageDeliveryVerificationType.ValueAddedChannels;
            message.Header.DestinationAddress = new Address { Server = "A", Application = "RECEIVER" };
            message.Header.EnsureIdExist();

            byte[] data;
            int offset;
            using (var stream = new MemoryStream())
            {
                stream.SetLength(64);
                stream.Position = 64;
                MessageTransferService.Serialize(message, stream);
                offset = (int)stream.Position;
                data = stream.ToArray();
            }

            var copy = MessageTransferService.Deserialize(data, offset, data.Length - offset);
            Assert.Equal(message.Header.Id, copy.Header.Id);
            Assert.Equal(new byte[] { 1, 2, 3 }, copy.Body);

            // Marker, checksum length and the 8-byte checksum, then the body mark and length: the
            // first byte of the body.
            data[offset + 4 + 4 + 8 + 4 + 4] ^= 0x20;
            Assert.Throws<InvalidDataException>(() => MessageTransferService.Deserialize(data, offset, data.Length - offset));
        }
    }
}
