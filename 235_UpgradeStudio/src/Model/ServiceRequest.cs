using System;
using System.Threading;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace UpgradeStudio.Model
{
    /// <summary>
    /// One orchestrator request the update screen has running for a unit.
    /// </summary>
    public class ServiceRequest
    {
        public Guid Id { get; set; }
        public string PlatformId { get; set; }
        public CancellationTokenSource CancellationToken { get; set; }
        public ServiceRequestSpecifier Specifier { get; set; }
        public ServiceRequestResult Result { get; set; }
        public ServiceRequestState State { get; set; }
        public bool ErrorOccured { get; set; }
    }
}
