using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Represents a DACL item for a security resource.
    /// </summary>
    [Serializable]
    public class AccessControlItem
    {
        /// <summary>
        /// Group of users.
        /// </summary>
        public Guid GroupId { get; set; }

        /// <summary>
        /// Type of access.
        /// </summary>
        public AccessType AccessType { get; set; }

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public AccessControlItem()
        {
        }

        /// <summary>
        ///     Initializes an instance of AccessControlItem class.
        /// </summary>
        /// <param name="groupId">Group Id.</param>
        /// <param name="accessType">Access type.</param>
        public AccessControlItem(Guid groupId, AccessType accessType)
        {
            // Only the group id and access type are stored here; the constructor does not check
            // the group id, and an empty Guid is kept as given.
            GroupId = groupId;
            AccessType = accessType;
        }

        /// <summary>
        ///     Converts this object to a string representation.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            // The "B" format writes the Guid in braces. AccessType is a flags enum, so Read plus
            // Write prints as "Read, Write" and zero prints as NoAccess.
            return string.Format(Localization.GroupIdAndAccessType, GroupId.ToString("B"), AccessType);
        }
    }
}
