/*
 * Implements IProcessManager with empty bodies, so resume, stop, refresh and restart requests, and
 * their delay arguments, have no effect.
 */
namespace Velledex.Dragon.Utility
{
    public class ProcessManagerNoShell : IProcessManager
    {
        public void BeginResume()
        {
        }

        public void BeginStop(int delayBeforeStop = 1)
        {
        }

        public void BeginRefresh()
        {
        }

        public void BeginRestart(int delayBeforeRestart = 1)
        {
        }
    }
}
