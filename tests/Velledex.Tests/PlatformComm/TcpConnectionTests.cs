using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Xunit;

namespace Velledex.Tests.PlatformComm
{
    /// <summary>
    /// The TCP framing: a preamble, a 4-byte length and the data, rebuilt from whatever pieces
    /// the socket delivers.
    /// </summary>
    public class TcpConnectionTests
    {
        private static readonly byte[] Preamble = { 0xFF, 0xFF, 0x01, 0x02, 0x03, 0xFF };

        [Fact]
        public void AFrameSplitAcrossReadsArrivesAsOnePacket()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var peer = new TcpClient();
            peer.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            var connection = new TcpConnection(listener.AcceptTcpClient());
            listener.Stop();
            var packets = new List<byte[]>();
            connection.SubscribeToBytesReceived((s, e) => { lock (packets) packets.Add(e.Bytes); });
            try
            {
                var payload = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
                var frame = Preamble.Concat(BitConverter.GetBytes(payload.Length)).Concat(payload).ToArray();
                var stream = peer.GetStream();
                stream.Write(frame, 0, 8);
                stream.Flush();
                Thread.Sleep(200);
                stream.Write(frame, 8, 1500);
                stream.Flush();
                Thread.Sleep(200);
                stream.Write(frame, 1508, frame.Length - 1508);
                stream.Flush();

                Assert.True(MessageTransferTests.WaitFor(() => { lock (packets) return packets.Count == 1; }));
                Assert.Equal(payload, packets[0]);
            }
            finally
            {
                connection.Dispose();
                peer.Close();
            }
        }

        [Fact]
        public void SentBytesGoOutFramed()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var peer = new TcpClient();
            peer.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            var connection = new TcpConnection(listener.AcceptTcpClient());
            listener.Stop();
            try
            {
                connection.Send(new byte[] { 9, 8, 7, 6 }, 1, 2);

                var frame = new byte[12];
                var stream = peer.GetStream();
                int read = 0;
                while (read < frame.Length)
                    read += stream.Read(frame, read, frame.Length - read);
                Assert.Equal(Preamble.Concat(BitConverter.GetBytes(2)).Concat(new byte[] { 8, 7 }), frame);

                // The peer closing its end disposes the connection.
                peer.Close();
                Assert.True(MessageTransferTests.WaitFor(() => connection.IsDisposed));
            }
            finally
            {
                connection.Dispose();
                peer.Close();
            }
        }
    }
}
