/*
 * Listens for multicast datagrams on each local address, with one UDP socket and one background
 * thread per address, and passes every payload and its sender's endpoint to MessageReceived.
 * Initialize closes any existing sockets and then binds new ones. Closing a socket makes its
 * blocked Receive throw, so its thread drops the socket from _readers and ends. The _readers list
 * is shared by these threads and the public methods, and it is only touched under its own lock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections.Multicast
{
    public class MulticastReceiver : Multicast, IDisposable
    {
        /// <summary>
        /// Invoked on the receiving thread of the socket that got the datagram, so handlers can run
        /// at the same time for different local addresses.
        /// </summary>
        public EventHandler<MulticastArgs> MessageReceived;
        private readonly List<UdpClient> _readers = new List<UdpClient>();

        public MulticastReceiver(INetworkState network)
            : base(network)
        {
            Initialize();
        }

        public void Initialize()
        {
            lock (_readers)
            {
                // Dispose takes the same lock again, which Monitor allows for the owning thread;
                // the old sockets are closed before new ones bind the same port.
                Dispose();

                foreach (var ip in Network.GetLocalIps())
                {
                    try
                    {
                        var client = new UdpClient(new IPEndPoint(ip, MulticastPort));
                        JoinMulticastGroup(client.Client, ip);

                        var thread = new Thread(Receiving)
                        {
                            IsBackground = true,
                            Name = string.Format("Multicast messages receiver {0}:{1}", ip, MulticastPort)
                        };

                        thread.Start(client);

                        _readers.Add(client);
                    }
                    catch (Exception error)
                    {
                        // A failure on one address is logged and the loop moves on, so the
                        // receiver can end up listening on fewer addresses than GetLocalIps
                        // returned.
                        Log.Error("Multicast receiver on {0} thread creation error {1}", ip, error);
                    }
                }
            }
        }

        private void Receiving(object client)
        {
            var reader = (UdpClient) client;
            var endPoint = new IPEndPoint(0, 0);
            while (Thread.CurrentThread.IsAlive)
            {
                try
                {
                    // Blocks until a datagram arrives and overwrites endPoint with the sender's
                    // address and port.
                    var buffer = reader.Receive(ref endPoint);

                    NotifyClients(endPoint, buffer);
                }
                catch (Exception)
                {
                    // Reached when the socket is closed or receiving fails; if Dispose closed it,
                    // this lock waits for Dispose to finish, and Remove then finds nothing left.
                    lock (_readers)
                    {
                        _readers.Remove(reader);
                    }
                    break;
                }
            }
        }

        private void NotifyClients(IPEndPoint remoteEndpoint, byte[] buffer)
        {
            if (MessageReceived != null)
            {
                MessageReceived(this, new MulticastArgs(remoteEndpoint, buffer));
            }
        }

        public void Dispose()
        {
            lock (_readers)
            {
                foreach (var reader in _readers)
                {
                    try
                    {
                        try
                        {
                            // The finally block makes Close run even when leaving the group
                            // throws.
                            reader.DropMulticastGroup(MulticastAddress);
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                    catch (Exception error)
                    {
                        Log.Error("Multicast receiver disposing error {0}", error);
                    }
                }

                _readers.Clear();
            }
        }

    }
}
