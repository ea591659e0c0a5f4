/*
 * Finds a packet header, a fixed preamble followed by a length field of 1 to 8 bytes, in a byte
 * stream. Add feeds bytes one at a time into a sliding window the size of the header; IsHeader
 * compares the start of the window with the preamble, and PacketLength then reads the length
 * through BitConverter. TryFill takes the header straight from the start of a buffer instead.
 * Reset should follow each header that is used, or its bytes stay in the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    internal class PacketHeaderFinder
    {
        private readonly byte[] _preamble;
        private readonly int _lengthSize;
        private readonly List<byte> _window;

        public PacketHeaderFinder(byte[] preamble, int lengthSize)
        {
            if(preamble == null)
            {
                throw new ArgumentNullException("preamble");
            }

            if(preamble.Length < 2)
            {
                throw new ArgumentException("preamble");
            }

            if (lengthSize < 1 || lengthSize > 8) //byte ... ulong
            {
                throw new ArgumentException("lengthSize");
            }

            _preamble = preamble;
            _lengthSize = lengthSize;
            _window = new List<byte>();
        }

        public void Add(byte b)
        {
            // Oldest bytes fall off so the window never holds more than preamble plus length
            // bytes; with 6 + 4, the last 10 bytes are kept.
            while (_window.Count >= _preamble.Length + _lengthSize)
            {
                _window.RemoveAt(0);
            }
            _window.Add(b);
        }

        public bool IsHeader
        {
            get
            {
                // A header is recognized only once the window is full.
                if(_window.Count < _preamble.Length + _lengthSize)
                {
                    return false;
                }

                bool res = true;
                for(int index = 0;index < _preamble.Length;index++)
                {
                    if(_window[index] != _preamble[index])
                    {
                        res = false;
                        break;
                    }
                }

                return res;
            }
        }

        public UInt64 PacketLength
        {
            get
            {
                if(!IsHeader)
                {
                    throw new InvalidOperationException("Packet is not found");
                }

                // The length bytes are copied into the low end of a zeroed 8-byte buffer, which
                // widens a 4-byte length to UInt64; on a little-endian machine, 10 00 00 00 gives
                // 16.
                byte[] buffer = new byte[8];

                // The copy starts just after the preamble, so it takes exactly the length field.
                Array.Copy(_window.ToArray(), _preamble.Length, buffer, 0, _lengthSize);

                return BitConverter.ToUInt64(buffer, 0);
            }
        }

        public void Reset()
        {
            _window.Clear();
        }

        /// <summary>
        /// Only the first preamble-plus-length bytes of the buffer are taken; the rest is left to
        /// the caller.
        /// </summary>
        public bool TryFill(byte[] buffer)
        {
            var res = CheckHeader(buffer);

            if (res)
            {
                _window.Clear();
                _window.AddRange(buffer.Take(_preamble.Length + _lengthSize));
            }

            return res;
        }

        private bool CheckHeader(byte[] buffer)
        {
            if(buffer.Length < _preamble.Length + _lengthSize)
            {
                return false;
            }

            bool res = true;
            for (int index = 0; index < _preamble.Length; index++)
            {
                if (buffer[index] != _preamble[index])
                {
                    res = false;
                    break;
                }
            }

            return res;
        }
    }
}
