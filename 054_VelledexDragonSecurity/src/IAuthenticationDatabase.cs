using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    /// A contract of authentication database.
    /// </summary>
    public interface IAuthenticationDatabase
    {
        /// <summary>
        /// Instantiates a user info by the specified user name and domain.
        /// </summary>
        /// <param name="userName">A <see cref="String" /> representing the user name.</param>
        /// <param name="domain">A <see cref="String" /> representing the domain.</param>
        /// <returns>A <see cref="UserInfo" /> of the specified user.</returns>
        UserInfo InstantiateUserInfo(string userName, string domain);

        /// <summary>
        /// Verifies the user with the specified user name, password and domain.
        /// </summary>
        /// <param name="userName">The user name of the target user.</param>
        /// <param name="password">The password of the target user.</param>
        /// <param name="domain">The domain of the target user.</param>
        /// <returns>
        ///   <c>true</c> if the credentials match; otherwise, returns <c>false</c>.
        /// </returns>
        bool VerifyUser(string userName, string password, string domain);

        /// <summary>
        /// Changes the specified user's password.
        /// </summary>
        /// <param name="userName">The user name of the target user.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns><c>true</c> if success; otherwise, <c>false. </c></returns>
        bool ChangePassword(string userName, string newPassword);

        /// <summary>
        /// Verifies if the specified NFC tag matches the user account.
        /// </summary>
        /// <param name="userName">A <see cref="String" /> representing the user name.</param>
        /// <param name="domain">A <see cref="String" /> representing the domain.</param>
        /// <param name="nfcTag">A <see cref="Int64" /> representing the NFC tag ID.</param>
        /// <param name="pin">A <see cref="Int16" /> representing the PIN code.</param>
        /// <returns><c>true</c> if the combination of user name, domain, NFC tag ID and PIN code is valid; otherwise, <c>false</c>.</returns>
        bool VerifyNfcAssignment(string userName, string domain, long nfcTag, short pin);

        /// <summary>
        ///     Gets NFC assignment info.
        /// </summary>
        /// <param name="userName">A <see cref="String" /> representing the user name.</param>
        /// <param name="domain">A <see cref="String" /> representing the domain.</param>
        /// <returns>A <see cref="NfcAssignmentInfo" /> representing the NFC information assigned to the target user.</returns>
        NfcAssignmentInfo InstantiateNfcAssignmentInfo(string userName, string domain);
    }
}
