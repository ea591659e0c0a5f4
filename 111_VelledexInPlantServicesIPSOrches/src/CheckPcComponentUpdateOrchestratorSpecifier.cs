/*
 * Adds only a PlatformId string to OrchestratorSpecifierBase; the cryptography namespaces it
 * imports are not referenced by any member here.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class CheckPcComponentUpdateOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
    }
}
