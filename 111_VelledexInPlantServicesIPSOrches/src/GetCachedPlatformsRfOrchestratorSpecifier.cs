/*
 * Adds a PlatformIds list of strings to OrchestratorSpecifierBase; no list is created here, so the
 * property stays null until a caller supplies one.
 */
using System.Collections.Generic;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.Status;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetCachedPlatformsRfOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public List<string> PlatformIds { get; set; }
    }
}
