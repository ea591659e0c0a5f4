namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Represents an authorization mechanism.
    /// </summary>
    public interface IAuthorization
    {
        /// <summary>
        ///     Determines whether the specified user can access the resource or not with the given access type.
        /// </summary>
        /// <param name="user">The target user.</param>
        /// <param name="resource">The target resource to verify.</param>
        /// <param name="accessType">Type of the access.</param>
        /// <returns>
        ///     <c>true</c> if the specified user is authorized; otherwise, <c>false</c>.
        /// </returns>
        bool IsAuthorized(UserInfo user, Resource resource, AccessType accessType);

        /// <summary>
        ///     Determines whether the logged-in user can access the resource or not with the given access type.
        /// </summary>
        /// <param name="resource">The target resource to verify.</param>
        /// <param name="accessType">Type of the access.</param>
        /// <returns>
        ///     <c>true</c> if the specified user is authorized; otherwise, <c>false</c>.
        /// </returns>
        bool IsAuthorized(Resource resource, AccessType accessType);
    }
}
