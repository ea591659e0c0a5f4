using System;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects
{
    /// <summary>
    /// The outcome of a content transfer request.
    /// </summary>
    public class TransferRequestResult
    {
        public Guid TransferRequestId { get; set; }
        public string PlatformId { get; set; }
        public string ContentIdentifier { get; set; }
        public bool IsCompleted { get; set; }
    }
}
