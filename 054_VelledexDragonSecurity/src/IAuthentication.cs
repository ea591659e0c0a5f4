namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     A contract of an authenticator.
    /// </summary>
    public interface IAuthentication
    {
        /// <summary>
        /// Gets the current user. Null if not yet logged in.
        /// </summary>
        UserInfo CurrentUser { get; }

        /// <summary>
        /// Initializes the underlaying database if not exist.
        /// </summary>
        void Init();

        /// <summary>
        ///     Logs in with specified credentials.
        /// </summary>
        /// <param name="userName">A <see cref="string"/> representing the user name.</param>
        /// <param name="domain">A <see cref="string"/> representing the domain.</param>
        /// <param name="password">A <see cref="string"/> representing the password.</param>
        /// <param name="isSuspendWake">A <see cref="bool"/> flag representation if this is a suspend and wake process</param>
        /// <returns>A <see cref="AuthenticationResult"/> value representing the results of a authentication.</returns>
        AuthenticationResult LogIn(string userName, string domain, string password, bool isSuspendWake);

        /// <summary>
        ///     Logs in with specified NFC tag ID and PIN code.
        /// </summary>
        /// <param name="userName">A <see cref="String" /> representing the user name.</param>
        /// <param name="domain">A <see cref="String" /> representing the domain.</param>
        /// <param name="nfcTag">A <see cref="Int64"/> representing the NFC tag ID.</param>
        /// <param name="pin">A <see cref="Int16"/> representing the PIN code.</param>
        /// <param name="isSuspendWake">A <see cref="bool" /> flag representation if this is a suspend and wake process</param>
        /// <returns>A <see cref="AuthenticationResult" /> value representing the results of a authentication.</returns>
        AuthenticationResult LogIn(string userName, string domain, long nfcTag, short pin, bool isSuspendWake);

        /// <summary>
        /// Check if the specified NFC tag has been registered as authentication method for the specified user account.
        /// </summary>
        /// <param name="userName">A <see cref="String" /> representing the user name.</param>
        /// <param name="domain">A <see cref="String" /> representing the domain.</param>
        /// <param name="nfcTag">A <see cref="Int64"/> representing the NFC tag ID.</param>
        /// <returns>A <see cref="bool" /> value representing the results of NFC tag registration check.</returns>
        bool CheckNfcAssignment(string userName, string domain, long nfcTag);

        /// <summary>
        /// Check if the specified user account is activated.
        /// </summary>
        /// <param name="userName">A <see cref="string"/> representing the user name.</param>
        /// <param name="domain">A <see cref="string"/> representing the domain.</param>
        /// <returns>A <see cref="bool"/> value representing the results of account activation check.</returns>
        bool IsAccountActive(string userName, string domain);

        /// <summary>
        ///     Allow user to set a new password after factory default reset.
        /// </summary>
        /// <param name="userName">A <see cref="String" /> representing the user name.</param>
        /// <param name="newPassword">A <see cref="String" /> representing the new password.</param>
        /// <returns>A <see cref="AuthenticationResult" /> value representing the results of password change.</returns>
        AuthenticationResult ChangePassword(string userName, string newPassword);
    }
}
