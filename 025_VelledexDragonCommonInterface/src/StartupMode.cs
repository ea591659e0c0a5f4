/*
 * Two startup choices; Activate, as 0, is the default.
 */
namespace Velledex.Dragon.Common.Interface
{
    public enum StartupMode
    {
        Activate, 

        Launch
    }
}
