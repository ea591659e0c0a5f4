/*
 * Carries the descriptor received for a data id, with the response id and the request id it
 * answers. The constructor rejects a null id or descriptor and empty ids. All properties are then
 * fixed, because their setters are private.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem
{
    public class DataDescriptorAvailableEventArgs : EventArgs
    {
        public DataDescriptorAvailableEventArgs(DataId dataId, DataDescriptor descriptor, String responseId, String correspondingRequestId)
        {
            if (dataId == null)
                throw new ArgumentNullException("dataId");

            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            if (String.IsNullOrEmpty(responseId))
                throw new ArgumentException("The response ID cannot be empty", "responseId");

            // Null and empty strings both fail these checks; a whitespace-only id passes.
            if (String.IsNullOrEmpty(correspondingRequestId))
                throw new ArgumentException("The corresponding request ID cannot be empty", "correspondingRequestId");

            DataId = dataId;
            // The descriptor reference is stored as given, so this object shares the caller's
            // instance.
            Descriptor = descriptor;
            ResponseId = responseId;
            CorrespondingRequestId = correspondingRequestId;
        }

        #region Public Properties

        public DataId DataId { get; private set; }

        public DataDescriptor Descriptor { get; private set; }

        public String ResponseId { get; private set; }

        public String CorrespondingRequestId { get; private set; }

        #endregion
    }
}
