namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Specifies the outcomes of a authentication.
    /// </summary>
    public enum AuthenticationResult
    {
        /// <summary>
        ///     Represents succeed authentication.
        /// </summary>
        Succeed = 0,

        /// <summary>
        ///     Represents failed authentication because the account is locked by administrator.
        /// </summary>
        Locked = 1,

        /// <summary>
        ///     Represents failed authentication because of invalid credentials.
        /// </summary>
        Failed = 2,

        /// <summary>
        ///     Represents failed authentication because the user actively cancels the login process.
        /// </summary>
        Canceled = 3,

        /// <summary>
        ///     Represents failed authentication when no password is set.
        /// </summary>
        NoPassword = 4,

        /// <summary>
        ///     Represents failed authentication when the password is protected by a NFC tag.
        /// </summary>
        ProtectedWithNfc = 5
    }
}
