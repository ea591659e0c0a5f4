/*
 * Carries a newly available connection to ConnectionAvailable handlers; the constructor rejects
 * null, so Connection is never null.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class ConnectionEventArgs : EventArgs
    {
        public IConnection Connection { get; private set; }


        public ConnectionEventArgs(IConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");
            Connection = connection;
        }
    }
}
