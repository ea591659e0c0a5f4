// Stand-in for Ping, PingOptions, PingReply and IPStatus of OpenNETCF.Net.NetworkInformation
// (the Compact Framework has no ping). It hands on to the framework's
// System.Net.NetworkInformation.Ping.
using System.Net;

namespace OpenNETCF.Net.NetworkInformation
{
    public class Ping
    {
        public PingReply Send(IPAddress address, byte[] buffer, int timeout, PingOptions options)
        {
            using (var ping = new System.Net.NetworkInformation.Ping())
            {
                var reply = ping.Send(address, timeout, buffer,
                    new System.Net.NetworkInformation.PingOptions { DontFragment = options.DontFragment });
                return new PingReply((IPStatus)reply.Status);
            }
        }
    }

    public class PingOptions
    {
        public bool DontFragment { get; set; }
    }

    public class PingReply
    {
        internal PingReply(IPStatus status)
        {
            Status = status;
        }

        public IPStatus Status { get; private set; }
    }

    public enum IPStatus
    {
        Success = 0
    }
}
