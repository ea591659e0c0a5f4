/*
 * Carries one received block of transfer data, tagged with its data id, its byte offset and the
 * response and request ids that pair it with the request that produced it. The constructor checks
 * its arguments and fixes every property except ServerSource, which stays publicly settable.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem
{
    public class DataBlockAvailableEventArgs : EventArgs
    {
        public DataBlockAvailableEventArgs(DataId dataId, Int64 offset, Byte[] dataBlock, String responseId, String correspondingRequestId)
        {
            if (dataId == null)
                throw new ArgumentNullException("dataId");

            if (dataBlock == null)
                throw new ArgumentNullException("dataBlock");

            // Zero is accepted, so a block at the very start of the data has offset 0.
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset", "The offset cannot be negative");

            // Null and empty ids are both rejected; a whitespace-only id still passes.
            if (String.IsNullOrEmpty(responseId))
                throw new ArgumentException("The response ID cannot be empty", "responseId");

            if (String.IsNullOrEmpty(correspondingRequestId))
                throw new ArgumentException("The corresponding request ID cannot be empty", "correspondingRequestId");

            DataId = dataId;
            Offset = offset;
            // Only a null array is rejected, so an empty block is accepted. The caller's array is
            // stored directly, so later writes to it show through DataBlock.
            DataBlock = dataBlock;
            ResponseId = responseId;
            CorrespondingRequestId = correspondingRequestId;
        }

        public DataId DataId { get; private set; }

        /// <summary>
        /// Not set or checked by the constructor, so it stays null until someone assigns it.
        /// </summary>
        public String ServerSource { get; set; }

        public Int64 Offset { get; private set; }

        public Byte[] DataBlock { get; private set; }

        public String ResponseId { get; private set; }

        public String CorrespondingRequestId { get; private set; }
    }
}
