/*
 * Carries several platform ids and several registration files on top of OrchestratorSpecifierBase;
 * both arrays start as null and are set independently.
 */
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class CheckPlatformsUpdateOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        public string[] PlatformIds { get; set; }
        /// <summary>
        /// Nothing in this class ties RegistrationFiles to PlatformIds by length or position, so
        /// any pairing depends on the reader.
        /// </summary>
        public RegistrationFile[] RegistrationFiles { get; set; }
    }
}
