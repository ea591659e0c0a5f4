/*
 * Computes a CRC over a byte range with the OpenNETCF CRC routine and returns the 64-bit value as
 * eight bytes in the machine's byte order.
 */
using System;
using OpenNETCF;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
    public class CrcChecksumCalculator : IChecksumCalculator
    {
        public byte[] Calculate(byte[] data)
        {
            return Calculate(data, 0, data.Length);
        }

        public byte[] Calculate(byte[] data, int offset, int length)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Only the whole array's length is checked here, not the requested range.
            if (data.Length == 0)
            {
                throw new ArgumentException("The data length must not be zero", "data");
            }

            ulong checksum = CRC.GenerateChecksum(data, offset, length);
            return BitConverter.GetBytes(checksum);
        }
    }
}
