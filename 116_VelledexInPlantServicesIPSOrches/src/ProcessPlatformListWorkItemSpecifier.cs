using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Specifies Work item specifier for processing 
    /// the list of enrolled platforms
    /// </summary>
    public class ProcessPlatformListWorkItemSpecifier 
        : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// <para> gets or sets a list of platform identifiers</para>
        /// </summary>
        public string[] PlatformIds { get; set; }
    }
}
