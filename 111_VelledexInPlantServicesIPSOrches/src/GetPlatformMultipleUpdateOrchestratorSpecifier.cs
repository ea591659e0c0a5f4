/*
 * Adds a platform id, a destination URI string and a Content array to OrchestratorSpecifierBase;
 * the cryptography namespaces it imports are not referenced by any member.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetPlatformMultipleUpdateOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string PlatformId { get; set; }
        /// <summary>
        /// Held as a plain string, so nothing here checks that it forms a valid URI.
        /// </summary>
        public string DestinationUri { get; set; }
        public Content[] Contents { get; set; }
    }
}
