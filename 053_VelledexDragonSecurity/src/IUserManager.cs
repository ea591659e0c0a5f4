namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Manages local user accounts; listing and lookup require credentials of an authorized
    /// account.
    /// </summary>
    public interface IUserManager
    {
        /// <summary>
        /// Gets all user accounts if authorized.
        /// </summary>
        /// <param name="authorizedAccountName">Authorized user name.</param>
        /// <param name="authorizedAccountPassword">Authorized user password.</param>
        UserInfo[] GetAllUsers(string authorizedAccountName, string authorizedAccountPassword);
        
        /// <summary>
        /// Checks if there is any user account.
        /// </summary>
        bool AnyUsers();

        /// <summary>
        /// Sets user as admin.
        /// </summary>
        void SetAdmin(UserInfo user, bool isAdmin);

        /// <summary>
        /// Sets the flag that marks the user's password for reset.
        /// </summary>
        void SetPasswordResetFlag(UserInfo user, bool value);

        /// <summary>
        /// Reads the password reset flag.
        /// </summary>
        bool GetPasswordResetFlag(UserInfo user);

        /// <summary>
        /// Checks user is admin.
        /// </summary>
        bool IsAdmin(UserInfo user);

        /// <summary>
        /// Gets user by user name and domain. Return null if not found.
        /// </summary>
        /// <param name="authorizedAccountName">Authorized user name.</param>
        /// <param name="authorizedAccountPassword">Authorized user password.</param>
        UserInfo GetUser(
            string authorizedAccountName, 
            string authorizedAccountPassword, 
            string userName, 
            string domain);

        /// <summary>
        /// The password is passed separately and is not stored in UserInfo.
        /// </summary>
        void Add(UserInfo user, string password);

        /// <summary>
        /// Deletes the user account.
        /// </summary>
        void Remove(UserInfo user);
        
        /// <summary>
        /// Checks account data is valid.
        /// </summary>
        /// <param name="userName">User name to check.</param>
        /// <param name="password">Password to check.</param>
        /// <param name="domain">Domain lto check.</param>
        /// <returns>
        ///     Returns the result of the credentials check.
        /// </returns>
        CheckCredentialsResult CheckCredentials(string userName, string password, string domain);

    }
}
