namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Specifies the types of permission.
    /// </summary>
    public enum PermissionType
    {
        /// <summary>
        /// Access to the specific activity is denied.
        /// </summary>
        Denied = 0,

        /// <summary>
        /// Access to the specific activity is allowed.
        /// </summary>
        Allowed = 1
    }
}
