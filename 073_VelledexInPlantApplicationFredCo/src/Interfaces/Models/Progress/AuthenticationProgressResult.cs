using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress
{
    /// <summary>
    /// Progress report of a Authentication request.
    /// </summary>
    public class AuthenticationProgressResult
    {
        public ServiceRequestState State { get; set; }
        public double PercentageCompleted { get; set; }
    }
}
