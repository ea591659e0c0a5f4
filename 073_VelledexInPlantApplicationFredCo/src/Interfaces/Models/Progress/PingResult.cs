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

        public int Sent { get; private set; }

        public int Received { get; private set; }

        public IList<PingReply> Replies
        {
            get { return _replies.AsReadOnly(); }
        }

        public void AddResult(PingReply reply)
        {
            _replies.Add(reply);
            Sent++;
            if (reply.Status == IPStatus.Success)
            {
                Received++;
            }
        }
    }
}
