// Stand-in for OpenNETCF.Threading.EventWaitHandle of the OpenNETCF library (named events of the
// Compact Framework). It hands on to the framework's System.Threading.EventWaitHandle.
using System.Threading;

namespace OpenNETCF.Threading
{
    public static class EventWaitHandle
    {
        public static WaitHandle OpenExisting(string name)
        {
            return System.Threading.EventWaitHandle.OpenExisting(name);
        }
    }
}
