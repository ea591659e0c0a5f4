/*
 * The two states held by IServiceTask.State; Inactive, as 0, is the default.
 */
namespace Velledex.Dragon.Common.Interface
{
    public enum ServiceState
    {
        Inactive, 

        Active
    }
}
