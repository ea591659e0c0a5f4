/*
 * A two-value switch; Enabled is 0, so a default-initialized field reads as Enabled.
 */
namespace Velledex.Dragon.Common.Interface
{
    public enum IdleDetectionMode
    {
        #region Constants and Fields

        Enabled,
        Disabled
        #endregion
    }
}
