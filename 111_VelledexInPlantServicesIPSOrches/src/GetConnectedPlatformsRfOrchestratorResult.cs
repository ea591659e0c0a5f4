/*
 * Extends OrchestratorResultBase with a List of RegistrationFile rather than an array, so holders
 * can add or remove entries after it is set.
 */
using System.Collections.Generic;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetConnectedPlatformsRfOrchestratorResult : OrchestratorResultBase
    {
        public List<RegistrationFile> RegistrationFiles { get; set; }
    }
}
