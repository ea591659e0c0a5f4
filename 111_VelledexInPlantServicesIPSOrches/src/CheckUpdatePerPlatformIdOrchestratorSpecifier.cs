/*
 * Adds a PlatformIds string array to OrchestratorSpecifierBase; the array is null until set and
 * may hold duplicates or nulls.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class CheckUpdatePerPlatformIdOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string[] PlatformIds { get; set; }
    }
}
