using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress
{
    /// <summary>
    /// Progress report of a FleetEnrollment request.
    /// </summary>
    public class FleetEnrollmentProgressResult
    {
        public ServiceRequestState State { get; set; }
        public double PercentageCompleted { get; set; }
    }
}
