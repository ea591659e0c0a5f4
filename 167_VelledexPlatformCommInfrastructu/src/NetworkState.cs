using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using OpenNETCF.Net.NetworkInformation;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    /// <summary>
    /// Contains network status and connection type.
    /// </summary>
    public sealed class NetworkState : DisposableBase, INetworkState
    {
        /// <summary>
        /// The ip address of apipa (Automatic Private IP Address).
        /// These adapters exist when both ethernet and usb-to-ethernet controller adapters
        /// are attached to the platform but not networking is configured.
        /// We want to ignore these adapters so at the very least we can still allow the
        /// user to connect via USB encapsulated ethernet.
        /// </summary>
        private static readonly IPAddress ApipaAddress = IPAddress.Parse("169.254.0.0");

        /// <summary>
        /// The ip mask for apipa addresses.
        /// </summary>
        private static readonly IPAddress ApipaMask = IPAddress.Parse("255.255.0.0");

        /// <summary>
        /// Interval between ip address checks in milliseconds.
        /// </summary>
        private const int NetworkStateCheckInterval = 2000;

        /// <summary>
        /// None means nothing was done. Changed means the address set differs. Updated means the
        /// same addresses had their connection types rescanned.
        /// </summary>
        private enum NetworkStateStatus
        {
            None = 0,
            Changed = 1,
            Updated = 2
        }

        /// <summary>
        /// Raised on thread pool threads, never on the thread that calls DetermineConnectionType.
        /// </summary>
        public event EventHandler<NetworkStateChangedEventArgs> Changed;

        /// <summary>
        /// The collection of local network adapters.
        /// </summary>
        private readonly List<NetworkAdapterInfo> _localAdapters;

        /// <summary>
        /// The timer used to periodically check network status.
        /// </summary>
        private readonly Timer _checkTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkState"/> class.
        /// </summary>
        public NetworkState()
        {
            // Masks and connection types are not filled in here. A later UpdateLocalAdapters call
            // sets them when the address set changes or every type reads None.
            _localAdapters = GetLocalIpsInternal().Select(ip => new NetworkAdapterInfo(ip)).ToList();
            IsOnline = GetOnlineState(_localAdapters);
            _checkTimer = new Timer(Callback, null, NetworkStateCheckInterval, NetworkStateCheckInterval);
        }

        /// <summary>
        /// This is written under the adapter lock but read here without it.
        /// </summary>
        public bool IsOnline { get; private set; }

        /// <summary>
        /// Gets all local ip addresses.
        /// </summary>
        /// <returns>
        /// A list of local ip addresses.
        /// </returns>
        public List<IPAddress> GetLocalIps()
        {
            // Bluetooth adapters are left out here. IsLocalAddress still counts them as local.
            lock (_localAdapters)
                return _localAdapters.Where(a => a.ConnectionType != ConnectionType.Bluetooth).Select(a => a.IpAddress).ToList();
        }

        /// <summary>
        /// Determines whether [is local address] [the specified address].
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        /// Return true if address is local
        /// </returns>
        public bool IsLocalAddress(IPAddress address)
        {
            lock (_localAdapters)
                return _localAdapters.Any(a => address.Equals(a.IpAddress));
        }

        /// <summary>
        /// Determines the type of the connection.
        /// </summary>
        /// <param name="socket">The socket.</param>
        /// <returns>
        /// The connection type.
        /// </returns>
        public ConnectionType DetermineConnectionType(Socket socket)
        {
            return DetermineConnectionTypeInternal(socket, true);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // A callback that is already running may still finish after the timer is disposed.
            _checkTimer.Dispose();
        }

        private void Callback(object state)
        {
            // Only a changed address set raises the event. A type-only rescan does not.
            var updateResult = UpdateLocalAdapters();
            if (updateResult == NetworkStateStatus.Changed)
            {
                // The handler is copied first, so an unsubscribe between the null check and the
                // call cannot cause a null call.
                var handler = Changed;
                if (handler != null)
                    handler(this, new NetworkStateChangedEventArgs(IsOnline));
            }
        }

        /// <summary>
        /// Updates local adapters.
        /// </summary>
        /// <returns>
        /// The result of the update.
        /// </returns>
        private NetworkStateStatus UpdateLocalAdapters()
        {
            // The DNS lookup runs before the lock is taken, so readers of the adapter list are not
            // held up by it.
            var compareNetworkList = GetLocalIpsInternal();
            var result = NetworkStateStatus.None;
            lock (_localAdapters)
            {
                if (!Compare(_localAdapters.Select(a => a.IpAddress).ToList(), compareNetworkList))
                {
                    // Rebuilding drops every known mask and connection type. UpdateConnectionTypes
                    // must run afterwards to fill them in again.
                    _localAdapters.Clear();
                    _localAdapters.AddRange(compareNetworkList.Select(ip => new NetworkAdapterInfo(ip)));
                    IsOnline = GetOnlineState(_localAdapters);
                    UpdateConnectionTypes(_localAdapters);
                    result = NetworkStateStatus.Changed;
                }
                else if (_localAdapters.All(a => a.ConnectionType == ConnectionType.None))
                {
                    UpdateConnectionTypes(_localAdapters);
                    result = NetworkStateStatus.Updated;
                }
            }

            if (result == NetworkStateStatus.Changed)
            {
                LogManager.Logger.Info("NetworkState. State changed IsOnline='{0}'. IPs: {1}", IsOnline, string.Join("; ", compareNetworkList.Select(ip => ip.ToString()).ToArray()));
            }

            return result;
        }

        /// <summary>
        /// Compares the specified list1.
        /// </summary>
        /// <param name="list1">The list1.</param>
        /// <param name="list2">The list2.</param>
        /// <returns>
        /// True if equals
        /// </returns>
        /// <exception cref="System.ArgumentNullException">list1</exception>
        private static bool Compare(ICollection<IPAddress> list1, ICollection<IPAddress> list2)
        {
            if (list1 == null) throw new ArgumentNullException("list1");
            if (list2 == null) throw new ArgumentNullException("list2");
            // The membership check below only runs one way, so equal counts are required. Both
            // lists hold no duplicates, so [A,B] and [B,A] compare equal, while [A] and [A,B] do
            // not. Two empty lists compare equal.
            if (list1.Count != list2.Count) return false;
            var result = true;
            foreach (var ip1 in list1)
            {
                result = false;
                foreach (var ip2 in list2)
                {
                    if (ip1.Equals(ip2))
                    {
                        result = true;
                        break;
                    }
                }
                if (!result) break;
            }
            return result;
        }

        /// <summary>
        /// Gets state of the connection.
        /// </summary>
        /// <param name="ips">The ips.</param>
        /// <returns>
        /// True if online
        /// </returns>
        private static bool GetOnlineState(ICollection ips)
        {
            // Online means at least one non-loopback, non-APIPA IPv4 address is present.
            return ips.Count > 0;
        }

        /// <summary>
        /// Determines the type of the connection.
        /// </summary>
        /// <param name="socket">The socket.</param>
        /// <param name="updateAdaptersIfRequired">If <c>true</c> is connection type not found then local adapters update is scheduled.</param>
        /// <returns>The connection type.</returns>
        private ConnectionType DetermineConnectionTypeInternal(Socket socket, bool updateAdaptersIfRequired)
        {
            var connectionType = ConnectionType.None;
            // The socket must be bound to an IP endpoint. Otherwise the cast fails.
            var localIpAddress = ((IPEndPoint)socket.LocalEndPoint).Address;
            lock (_localAdapters)
            {
                var adapter = _localAdapters.FirstOrDefault(ai => ai.IpAddress.Equals(localIpAddress));
                if (adapter != null)
                {
                    connectionType = adapter.ConnectionType;
                }

                if (connectionType == ConnectionType.None)
                {
                    var remoteIpAddress = ((IPEndPoint)socket.RemoteEndPoint).Address;
                    // With placeholder masks this matches only adapters whose address equals the
                    // remote address.
                    var result = _localAdapters.Where(a => IsInSameSubnet(a.IpAddress, remoteIpAddress, a.SubnetMask)).ToList();
                    // If more than one adapter shares the remote subnet, the type is ambiguous and
                    // stays None.
                    if (result.Count == 1)
                    {
                        connectionType = result[0].ConnectionType;
                    }
                    else if(result.Count == 0)
                    {
                        if (updateAdaptersIfRequired)
                        {
                            // The lock is already held here. Monitor locks are re-entrant, so this
                            // refresh does not block, and the adapter list changes under the
                            // caller.
                            var updateResult = UpdateLocalAdapters();
                            if (updateResult != NetworkStateStatus.None)
                            {
                                // Passing false stops the recursion after one refresh. It also
                                // keeps the inner call from logging its own warning.
                                connectionType = DetermineConnectionTypeInternal(socket, false);
                                // The event is queued to the thread pool so handlers run after
                                // this method releases the lock. Unlike the timer path, it is
                                // raised for Updated as well as Changed.
                                ThreadPool.QueueUserWorkItem(s =>
                                {
                                    var handler = Changed;
                                    if (handler != null)
                                        handler(this, new NetworkStateChangedEventArgs(IsOnline));
                                });
                            }
                        }
                    }

                    // The warning is written only on the outer call, so one socket logs at most
                    // once.
                    if (updateAdaptersIfRequired && connectionType == ConnectionType.None)
                    {
                        LogManager.Logger.Warn("Unable to determine the connection type of: {0}", localIpAddress);
                    }
                }
            }
            return connectionType;
        }

        /// <summary>
        /// Updates the type of the connection.
        /// </summary>
        /// <param name="localAdapters">The local adapters.</param>
        private static void UpdateConnectionTypes(List<NetworkAdapterInfo> localAdapters)
        {
            try
            {
                var allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                // Adapters on other interface types keep whatever connection type and mask they
                // already had.
                foreach (var networkInterface in allNetworkInterfaces.Where(a => a.NetworkInterfaceType == NetworkInterfaceType.Ethernet || a.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
                {
                    foreach (var a in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (a.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            var adapter = localAdapters.FirstOrDefault(ai => ai.IpAddress.Equals(a.Address));
                            if (adapter != null)
                            {
                                adapter.SubnetMask = networkInterface.CurrentSubnetMask;
                                switch (networkInterface.NetworkInterfaceType)
                                {
                                    case NetworkInterfaceType.Ethernet:
                                        // Bluetooth networking reports itself as Ethernet. It is
                                        // told apart only by "bluetooth" appearing in the name or
                                        // description, in any case.
                                        if ((!string.IsNullOrEmpty(networkInterface.Name) && networkInterface.Name.ToLower().Contains("bluetooth")) ||
                                           (!string.IsNullOrEmpty(networkInterface.Description) && networkInterface.Description.ToLower().Contains("bluetooth")))
                                        {
                                            adapter.ConnectionType = ConnectionType.Bluetooth;
                                            break;
                                        }
                                        else
                                        {
                                            adapter.ConnectionType = ConnectionType.Lan;
                                            break;
                                        }
                                    case NetworkInterfaceType.Wireless80211:
                                        adapter.ConnectionType = ConnectionType.Wlan;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Gets the local ips.
        /// </summary>
        /// <returns>
        /// List of local ip addresses.
        /// </returns>
        private static List<IPAddress> GetLocalIpsInternal()
        {
            var result = new List<IPAddress>();
            var hostname = Dns.GetHostName();
            var ips = Dns.GetHostEntry(hostname);
            foreach (var ip in ips.AddressList)
            {
                if (!IPAddress.IsLoopback(ip) && ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    // Removing duplicates keeps the count check in Compare meaningful.
                    if (!result.Contains(ip))
                    {
                        //  Always ignore any ip address of form 169.254.0.0 because this
                        //  is an "automatic private ip address" that is "set" on all
                        //  network interfaces that ignore it and configure themselves manually.
                        //  There is no way to de-configure such an address so we must just ignore it instead.
                        if (!IsInSameSubnet(ip, ApipaAddress, ApipaMask))
                            result.Add(ip);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the network part of the IP address.
        /// </summary>
        /// <param name="address">The IP address.</param>
        /// <param name="subnetMask">The Mask</param>
        /// <returns>
        /// The network part of the IP address.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">address - null;subnetMask - null</exception>
        public static IPAddress GetNetworkAddress(IPAddress address, IPAddress subnetMask)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            if (subnetMask == null)
            {
                throw new ArgumentNullException("subnetMask");
            }

            var ipAdressBytes = address.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();

            // An IPv4 address (4 bytes) cannot be masked with an IPv6 mask (16 bytes).
            if (ipAdressBytes.Length != subnetMaskBytes.Length)
            {
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
            }

            var result = new byte[ipAdressBytes.Length];
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = (byte)(ipAdressBytes[i] & subnetMaskBytes[i]);
            }

            return new IPAddress(result);
        }

        /// <summary>
        /// Determines whether [is in same subnet] [the specified address].
        /// </summary>
        /// <param name="address">IP address.</param>
        /// <param name="address2">The address2.</param>
        /// <param name="subnetMask">The subnet mask address.</param>
        /// <returns>True if the adresses are in the same subnet.</returns>
        public static bool IsInSameSubnet(IPAddress address, IPAddress address2, IPAddress subnetMask)
        {
            // A missing mask counts as "not the same subnet" instead of throwing. A null address
            // still throws from GetNetworkAddress.
            if (subnetMask == null)
                return false;
            var network1 = GetNetworkAddress(address, subnetMask);
            var network2 = GetNetworkAddress(address2, subnetMask);

            return network1.Equals(network2);
        }

        /// <summary>
        /// Network adapter information.
        /// </summary>
        private class NetworkAdapterInfo
        {
            internal NetworkAdapterInfo(IPAddress ip)
            {
                IpAddress = ip;
                SubnetMask = IPAddress.None;
            }

            /// <summary>
            /// Gets or sets the ip address.
            /// </summary>
            /// <value>The ip address.</value>
            public IPAddress IpAddress { get; private set; }

            /// <summary>
            /// Gets or sets the subnet mask.
            /// </summary>
            /// <value>The subnet mask.</value>
            public IPAddress SubnetMask { get; set; }

            /// <summary>
            /// Gets or sets the type of the connection.
            /// </summary>
            /// <value>The type of the connection.</value>
            public ConnectionType ConnectionType { get; set; }
        }
    }
}
