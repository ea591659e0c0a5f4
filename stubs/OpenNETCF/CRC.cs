// Stand-in for OpenNETCF.CRC of the OpenNETCF library: the CRC-32 (IEEE 802.3, the polynomial
// of zip and Ethernet) of a byte range, used by the message checksum of PlatformComm (180).
namespace OpenNETCF
{
    public static class CRC
    {
        private static readonly uint[] Table = CreateTable();

        public static ulong GenerateChecksum(byte[] data, int offset, int length)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + length; i++)
            {
                crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
