namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Represents an authorization database.
    /// </summary>
    public interface IAuthorizationDatabase
    {
        /// <summary>
        ///     Gets the groups associated with the specified user.
        /// </summary>
        /// <param name="user">The target user.</param>
        /// <returns>The groups associated with the specified user.</returns>
        Group[] GetUserGroups(UserInfo user);

        /// <summary>
        ///     Gets the DACL of the specified resource.
        /// </summary>
        /// <param name="resource">The target resource.</param>
        /// <returns>The DACL entries of the resource.</returns>
        AccessControlItem[] GetResourceDacl(Resource resource);
    }
}
