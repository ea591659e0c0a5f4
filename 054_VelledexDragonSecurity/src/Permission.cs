using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Represents the permission of a particular user to a particular activity.
    /// </summary>
    [Serializable]
    public class Permission
    {
        /// <summary>
        /// Initializes a instance of Permission class.
        /// </summary>
        public Permission()
        {
        }

        /// <summary>
        /// Initializes a instance of Permission class with given parameters.
        /// </summary>
        /// <param name="activity">An instance of Activity class</param>
        /// <param name="type">Permission type, denied or allowed.</param>
        public Permission(Activity activity, PermissionType type)
        {
            // The activity is kept by reference. Denied is zero, so a Permission built with the
            // default constructor denies until Type is set.
            this.Activity = activity;
            this.Type = type;
        }

        /// <summary>
        /// Activity the permission applies to.
        /// </summary>
        public Activity Activity { get; set; }

        /// <summary>
        /// Permission type, denied or allowed.
        /// </summary>
        public PermissionType Type { get; set; }
    }
}
