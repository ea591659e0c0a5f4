/*
 * Stop mode read from IHostArguments.StopMode; Normal, as 0, is the default.
 */
namespace Velledex.Dragon.Common.Interface
{
    public enum HostExecutionStopMode
    {
        Normal, 

        ExitStandAlone
    }
}
