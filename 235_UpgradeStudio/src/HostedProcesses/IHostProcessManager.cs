using System.Threading.Tasks;

namespace UpgradeStudio.HostedProcesses
{
    /// <summary>
    /// A process the Upgrade Studio hosts beside its window (the upgrade request receiver).
    /// </summary>
    public interface IHostProcessManager
    {
        string GetProcessName();
        Task Run();
    }
}
