/*
 * Host kind read from IHostArguments.Kind; Application, as 0, is the default.
 */
namespace Velledex.Dragon.Common.Interface
{
    public enum HostType
    {
        Application, 

        Service
    }
}
