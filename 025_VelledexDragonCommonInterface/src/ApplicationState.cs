/*
 * The four states held by IApplicationTask.State; Inactive, as 0, is the default.
 */
namespace Velledex.Dragon.Common.Interface
{
    public enum ApplicationState
    {
        #region Constants and Fields
        Inactive,
        Active,
        Dormant,
        Tomestoned
        #endregion
    }
}
