using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress
{
    /// <summary>
    /// The replies of a continuous ping to one address, collected as they come.
    /// </summary>
    public class PingResult
    {
        private readonly List<PingReply> _replies = new List<PingReply>();

        public PingResult(IPAddress address)
        {
            Address = address;
        }

        public IPAddress Address { get; private set; }

        public void AddResult(PingReply reply)
        {
            _replies.Add(reply);
        }
    }
}
