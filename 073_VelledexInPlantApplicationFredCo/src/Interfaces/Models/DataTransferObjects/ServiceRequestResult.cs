using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects
{
    /// <summary>
    /// The outcome of a service request; ResultContainer holds the use case's result (a platform,
    /// contents ...) or, on error, the exception or message.
    /// </summary>
    public class ServiceRequestResult
    {
        public Guid ServiceRequestId { get; set; }
        public string PlatformId { get; set; }
        public ServiceRequestState RequestState { get; set; }
        public object ResultContainer { get; set; }
    }
}
