/*
 * Frames a byte range with a header holding a fixed marker, the checksum length and the checksum
 * bytes, and reads that header back. InsertChecksum computes the checksum first, then writes the
 * header into spare room before the range or into a fresh array. ExtractChecksum reads the header
 * at the offset and returns where the payload after it starts and how long it is.
 */
using System.IO;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
    internal static class ChecksumHelper
    {
        private const uint ChecksumMarker = 0xDEADBEAF;

        public static byte[] InsertChecksum(byte[] data, int offset, int length, IChecksumCalculator checksumCalculator, out int newOffset, out int newLength)
        {
            byte[] checksum = checksumCalculator.Calculate(data, offset, length);
            // The header takes 4 marker bytes, 4 length bytes and the checksum; with an 8-byte
            // checksum that is 16 bytes, so offset 10 takes this copying branch while offset 20
            // writes in place.
            if (offset < sizeof(uint) + sizeof(int) + checksum.Length)
            {
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    writer.Write(ChecksumMarker);
                    writer.Write(checksum.Length);
                    writer.Write(checksum);
                    writer.Write(data, offset, length);
                    newOffset = 0;
                    newLength = (int) ms.Length;
                    return ms.ToArray();
                }
            }
            else
            {
                // Example: offset 20, length 100 and an 8-byte checksum give newOffset 4 and
                // newLength 116; the header overwrites the bytes just before the range, and the
                // caller's array is returned.
                newOffset = offset - sizeof(uint) - sizeof(int) - checksum.Length;
                newLength = length + sizeof(uint) + sizeof(int) + checksum.Length;

                using (MemoryStream ms = new MemoryStream(data, newOffset, newLength))
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    writer.Write(ChecksumMarker);
                    writer.Write(checksum.Length);
                    writer.Write(checksum);
                }

                return data;
            }
        }

        // Returns null if checksum is missing
        public static byte[] ExtractChecksum(byte[] rawData, int offset, int count, out int newOffset, out int newCount)
        {
            byte[] checksum = null;
            // When the marker does not match, the offset and count pass through unchanged.
            newOffset = offset;
            newCount = count;

            using (MemoryStream ms = new MemoryStream(rawData))
            using (BinaryReader reader = new BinaryReader(ms))
            {
                ms.Position = offset;
                uint marker = reader.ReadUInt32();
                if (marker == ChecksumMarker)
                {
                    int length = reader.ReadInt32();
                    // Rejects a negative length or one larger than what count leaves after the
                    // 8-byte marker and length fields.
                    if (length < 0 || length > count - sizeof(uint) - sizeof(int))
                    {
                        throw new System.ArgumentException("The checksum length does not fit the message data", "rawData");
                    }
                    checksum = reader.ReadBytes(length);
                    newOffset = (int)ms.Position;
                    newCount = count - sizeof(uint) - sizeof(int) - length;
                }
            }

            return checksum;
        }
    }
}
