using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    /// <summary>
    /// The server's send buffers are full; the same block may be asked for again later.
    /// </summary>
    [Serializable]
    public class ServerBusyException : Exception
    {
        private DataRequestParameters _requestParameters;

        public ServerBusyException()
            : base("The server is busy")
        {
        }

        public ServerBusyException(DataRequestParameters requestParameters)
            : this()
        {
            _requestParameters = requestParameters;
        }

        /// <summary>
        /// The refused request.
        /// </summary>
        public DataRequestParameters RequestParameters
        {
            get { return _requestParameters; }
        }
    }
}
