using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress
{
    /// <summary>
    /// Progress of one work item of a service request.
    /// </summary>
    public class WorkItemProgressResult
    {
        public string Name { get; set; }
        public ServiceRequestState State { get; set; }
        public double PercentageCompleted { get; set; }
    }
}
