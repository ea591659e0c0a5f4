using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    /// <summary>
    /// Exports contents and registration files from the local content repository to the target
    /// folder; the work is all local, as the InPlant (mock) export does it.
    /// </summary>
    public class ExportContents : MockServices.Tasks.ExportContents
    {
        public ExportContents(IDordanorLogger logger) : base(logger)
        {
        }

        public ExportContents(IUnityContainer container) : base(container)
        {
        }
    }
}
