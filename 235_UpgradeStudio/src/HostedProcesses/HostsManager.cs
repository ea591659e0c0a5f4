/*
 * Keeps a list of host process managers and starts either those whose reported process name
 * matches a given name or all of them. Managers run in the order they were added, and each is
 * awaited before the next starts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UpgradeStudio.HostedProcesses
{
    public class HostsManager
    {
        private readonly List<IHostProcessManager> _hostProcessManagers;

        public HostsManager(IHostProcessManager hostProcessManager)
        {
            _hostProcessManagers = new List<IHostProcessManager> {hostProcessManager};
        }

        public HostsManager()
        {
            _hostProcessManagers = new List<IHostProcessManager>();
        }

        public void AddHostProcessManager(IHostProcessManager hostProcessManager)
        {
            _hostProcessManagers.Add(hostProcessManager);
        }

        public void AddHostProcessManager(IEnumerable<IHostProcessManager> hostProcessManagers)
        {
            _hostProcessManagers.AddRange(hostProcessManagers);
        }

        public async Task Run(string processName)
        {
            // Every manager with a matching name runs, so entries with duplicate names all run. An
            // unknown name runs nothing. The comparison is ordinal and case-sensitive.
            foreach (var hostProcessManager in _hostProcessManagers)
            {
                var name = hostProcessManager.GetProcessName();
                if (name != processName) continue;
                await hostProcessManager.Run();
            }
        }

        public async Task RunAll()
        {
            foreach (var hostProcessManager in _hostProcessManagers)
            {
                // If a Run throws, the exception propagates and later managers are not started.
                await hostProcessManager.Run();
            }
        }
    }
}
