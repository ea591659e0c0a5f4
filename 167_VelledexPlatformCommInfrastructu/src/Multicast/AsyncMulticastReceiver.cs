/*
 * Receives multicast datagrams on every local address the network state reports, using one
 * UdpClient per address bound to the multicast port and joined to the group on that interface.
 * Each client has one asynchronous receive pending. Its callback copies out the received bytes,
 * issues the next receive, then raises MessageReceived with the sender and the bytes. The
 * dictionary's lock serializes setup, teardown and the callback's bookkeeping, and Initialize
 * tears down existing clients before creating new ones.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections.Multicast
{
    public class AsyncMulticastReceiver : Multicast, IDisposable
    {
        /// <summary>
        /// Each receive reads into a buffer of this many bytes.
        /// </summary>
        private const int BufferSize = 1024;
        /// <summary>
        /// Maps each client to its pending receive, which Dispose inspects.
        /// </summary>
        private readonly Dictionary<UdpClient, IAsyncResult> _clients = new Dictionary<UdpClient, IAsyncResult>();

        /// <summary>
        /// This is a public field rather than an event, so any caller can also assign or invoke it.
        /// </summary>
        public EventHandler<MulticastArgs> MessageReceived;

        public AsyncMulticastReceiver(INetworkState network)
        : base(network)
        {
            Initialize();
        }

        public void Initialize()
        {
            lock (_clients)
            {
                // Called under the lock, so the clients being replaced are closed before new ones
                // bind the same port.
                Dispose();

                var localIPAddresses = Network.GetLocalIps();
                foreach (var localAddress in localIPAddresses)
                {
                    try
                    {
                        // A failure on one address is logged, and the remaining addresses are
                        // still tried.
                        var client = new UdpClient(new IPEndPoint(localAddress, MulticastPort));
                        JoinMulticastGroup(client.Client, localAddress);
                        BeginReceive(client);
                    }
                    catch (Exception e)
                    {
                        Log.Error("Multicast receiver on {0} thread creation error {1}", localAddress, e);
                    }
                }
            }
        }

        private void BeginReceive(UdpClient udpClient)
        {
            var buffer = new byte[BufferSize];
            // The socket fills this placeholder with the sender; its address family matches the
            // socket's.
            var receivedIpEndPoint = GetEndPointAny(udpClient);
            var asyncResult = udpClient.Client.BeginReceiveFrom(buffer,
                                                                0,
                                                                buffer.Length,
                                                                SocketFlags.None,
                                                                ref receivedIpEndPoint,
                                                                ReceiveCallback,
                                                                new object[] { udpClient, buffer });

            // Called both for new clients and from the callback, so an existing entry is updated
            // in place with the new pending receive.
            if (!_clients.ContainsKey(udpClient))
            {
                _clients.Add(udpClient, asyncResult);
            }
            else
            {
                _clients[udpClient] = asyncResult;
            }
        }

        /// <summary>
        /// Handles one datagram and then begins the next receive on the same socket.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            EndPoint receivedMessageEndpoint;
            byte[] messageBuffer;

            try
            {
                UdpClient localUdpClient;
                byte[] localBuffer;

                // Holding the lock keeps the dictionary update in BeginReceive from racing with
                // Dispose or Initialize.
                lock (_clients)
                {
                    localUdpClient = (UdpClient)((object[])ar.AsyncState)[0];
                    localBuffer = (byte[])((object[])ar.AsyncState)[1];
                    receivedMessageEndpoint = GetEndPointAny(localUdpClient);

                    // After a client is closed, this throws; the catch below logs it and returns,
                    // so no new receive is issued for that client.
                    var receivedBytes = localUdpClient.Client.EndReceiveFrom(ar, ref receivedMessageEndpoint);
                    // The copy is trimmed to the received count; for example, a 37-byte datagram
                    // yields a 37-byte array.
                    messageBuffer = new byte[receivedBytes];
                    Buffer.BlockCopy(localBuffer, 0, messageBuffer, 0, receivedBytes);
                    // The next receive is issued before subscribers run, so a slow handler does
                    // not delay it.
                    BeginReceive(localUdpClient);
                }
            }
            catch (Exception e)
            {
                Log.Error("Multicast message receiving error {0}", e);
                return;
            }

            try
            {
                // Notification runs outside the lock, so handlers do not hold up other callbacks,
                // Initialize or Dispose.
                NotifyClients((IPEndPoint)receivedMessageEndpoint, messageBuffer);
            }
            catch (Exception e)
            {
                Log.Error("Multicast message notifying error {0}", e);
                // The exception is logged and then rethrown on the callback's thread.
                throw;
            }
        }

        private void NotifyClients(IPEndPoint remoteEndpoint, byte[] buffer)
        {
            if (MessageReceived != null)
            {
                MessageReceived(this, new MulticastArgs(remoteEndpoint, buffer));
            }
        }

        /// <summary>
        /// Initialize also uses this for teardown, so the instance stays usable: a later Initialize
        /// creates fresh clients.
        /// </summary>
        public void Dispose()
        {
            lock (_clients)
            {
                foreach (var kvp in _clients)
                {
                    try
                    {
                        var receivedMessageEndpoint = GetEndPointAny(kvp.Key);
                        // Completes the pending receive only if it has already finished, so this never blocks.
                        if (kvp.Value.IsCompleted)
                        {
                            kvp.Key.Client.EndReceiveFrom(kvp.Value, ref receivedMessageEndpoint);
                        }
                        try
                        {
                            // Close still runs if leaving the group throws, and a failure for one
                            // client is logged while the others are still closed.
                            kvp.Key.DropMulticastGroup(MulticastAddress);
                        }
                        finally
                        {
                            kvp.Key.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Multicast receiver disposing error {0}", e);
                    }
                }
                // Cleared after the loop so the foreach does not modify the dictionary it is
                // iterating.
                _clients.Clear();
            }
        }

        /// <summary>
        /// Returns the IPv6 wildcard for non-IPv4 sockets and the IPv4 wildcard otherwise, both
        /// with port 0.
        /// </summary>
        private static EndPoint GetEndPointAny(UdpClient udpClient)
        {
            return udpClient.Client.AddressFamily != AddressFamily.InterNetwork ?
                new IPEndPoint(IPAddress.IPv6Any, 0) : new IPEndPoint(IPAddress.Any, 0);
        }
    }
}
