/*
 * Plain data holder implementing IUserAccount: identity, email and name fields, a password kept
 * both as a SecureString and as a string, and status values.
 */
namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    using System.Security;
    using Common.Interfaces;

    public class FredUser : IUserAccount
    {
        public string UserId { get; set; }

        public string UserEmail { get; set; }

        public string UserName { get; set; }

        public SecureString SecurePassword { get; set; }

        public string Password { get; set; }

        public string PasswordValidityPeriod { get; set; }

        public int AccountStatus { get; set; }

        public string IdentityProvider { get; set; }
    }
}
