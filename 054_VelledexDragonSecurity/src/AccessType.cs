using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Specifies the type of permissions for a resource.
    /// </summary>
    [Serializable]
    [Flags]
    public enum AccessType
    {
        /// <summary>
        ///     No access to target resource.
        /// </summary>
        NoAccess = 0x00,

        /// <summary>
        ///     Read access to target resource.
        /// </summary>
        Read = 0x01,

        /// <summary>
        ///     Write access to target resource.
        /// </summary>
        Write = 0x02
    }
}
