namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    using Velledex.Dragon.Utility;

    public interface IDataSender : IDisposableResource
    {
        /// <summary>
        /// Hands the whole byte array to the receiving party.
        /// </summary>
        void Send(byte[] data);
    }
}
