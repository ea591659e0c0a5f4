using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress
{
    /// <summary>
    /// Progress report of a Connection request.
    /// </summary>
    public class ConnectionProgressResult
    {
        public ServiceRequestState State { get; set; }
        public double PercentageCompleted { get; set; }
    }
}
