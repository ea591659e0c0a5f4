/*
 * Queue processor bound to one connection. It hands each queued chunk of raw bytes to that
 * connection's HandleRecievedBytes, where framing and packet reassembly happen.
 */
using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class IncomingDataProcessor : QueueProcessor<byte[]>
    {
        private readonly Connection _connection;

        internal IncomingDataProcessor(Connection connection)
            : base(false)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            _connection = connection;
        }

        protected override void Process(byte[] item)
        {
            // Exceptions from HandleRecievedBytes, such as one for an oversized packet length,
            // propagate to the base processor.
            _connection.HandleRecievedBytes(item);
        }
    }
}
