using System.Security;
using Velledex.InPlant.Application.Fred.Common.Interfaces;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    /// <summary>
    /// Plain settable test account; nothing is validated and the password is held both as
    /// SecureString and as plain string, with no link kept between the two.
    /// </summary>
    public class FredUser : IUserAccount
    {

        public FredUser()
        {
        }
        /// <summary>
        /// The user Id.
        /// </summary>
        public string UserId { get; set; }


        /// <summary>
        /// The user email.
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// The user name.
        /// </summary>
        public string UserName { get; set; }

      
        public SecureString SecurePassword { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// User account password expiration duration from the last
        /// password change / renewal.
        /// </summary>
        public string PasswordValidityPeriod { get; set; }

        /// <summary>
        /// Account status.
        /// </summary>
        public int AccountStatus { get; set; }

        /// <summary>
        /// Identity provider (e.g., company Network, Azure, or SQL server authentication).
        /// </summary>
        public string IdentityProvider { get; set; }
    
    }
}
