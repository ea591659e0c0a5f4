// Stand-in for OpenNETCF.Threading.WaitHandleCannotBeOpenedException of the OpenNETCF library:
// thrown when a named wait handle does not exist.
using System;

namespace OpenNETCF.Threading
{
    public class WaitHandleCannotBeOpenedException : ApplicationException
    {
        public WaitHandleCannotBeOpenedException()
        {
        }

        public WaitHandleCannotBeOpenedException(string message) : base(message)
        {
        }
    }
}
