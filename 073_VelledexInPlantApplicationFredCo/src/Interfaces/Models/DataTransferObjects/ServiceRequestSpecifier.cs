using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects
{
    /// <summary>
    /// A request to the orchestrator service: the use case (UseCaseWorkItem) names the work, the
    /// payload carries what that use case expects.
    /// </summary>
    public class ServiceRequestSpecifier
    {
        public Guid ServiceRequestId { get; set; }
        public string PlatformId { get; set; }
        public string[] PlatformIds { get; set; }
        public PlatformConnectionType PlatformConnectionType { get; set; }
        public string UseCaseWorkItem { get; set; }
        public IUserAccount UserAccount { get; set; }
        public object ServiceRequestPayload { get; set; }
    }
}
