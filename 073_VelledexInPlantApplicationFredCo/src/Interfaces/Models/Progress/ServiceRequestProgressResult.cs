using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress
{
    /// <summary>
    /// Progress of a service request as a whole.
    /// </summary>
    public class ServiceRequestProgressResult
    {
        public Guid ServiceRequestId { get; set; }
        public string UseCaseWorkItem { get; set; }
        public ServiceRequestState State { get; set; }
        public double PercentageCompleted { get; set; }
    }
}
