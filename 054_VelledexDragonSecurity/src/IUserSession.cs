namespace Velledex.Dragon.Security
{
    /// <summary>
    /// A contract of user session.
    /// </summary>
    public interface IUserSession
    {
        /// <summary>
        /// Gets the current user.
        /// </summary>
        /// <value>
        /// The current user.
        /// </value>
        UserInfo CurrentUser { get; }
    }
}
