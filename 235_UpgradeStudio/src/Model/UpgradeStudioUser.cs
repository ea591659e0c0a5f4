/*
 * Carries one user account's data for IUserAccount as settable properties, with no logic or
 * validation.
 */
using System.Security;
using Velledex.InPlant.Application.Fred.Common.Interfaces;

namespace UpgradeStudio.Model
{
    public class UpgradeStudioUser : IUserAccount
    {
        public string UserId { get; set; }
        public string UserEmail { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// The password is held as a SecureString rather than a plain string.
        /// </summary>
        public SecureString SecurePassword { get; set; }
        public string PasswordValidityPeriod { get; set; }
        public int AccountStatus { get; set; }
        public string IdentityProvider { get; set; }
        public string EncodedDordanorUser { get; set; }
    }
}
