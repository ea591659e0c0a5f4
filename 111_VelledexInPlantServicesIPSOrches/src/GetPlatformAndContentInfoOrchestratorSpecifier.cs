/*
 * Adds a PlatformId string and a ConnectionType setting to OrchestratorSpecifierBase; the
 * connection type is stored in an explicit field behind a plain property.
 */
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    public class GetPlatformAndContentInfoOrchestratorSpecifier : OrchestratorSpecifierBase
    {
        /// <summary>
        /// Backing store for PlatformConnectionType, which reads and writes it directly, so it
        /// holds ConnectionType's default value until the setter runs.
        /// </summary>
        ConnectionType _platformConnectionType;

        public string PlatformId { get; set; }

        public ConnectionType PlatformConnectionType
        {
            get
            {
                return _platformConnectionType;
            }
            set
            {
                _platformConnectionType = value;
            }
        }
    }
}
