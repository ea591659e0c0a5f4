using System.Security;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces
{
    /// <summary>
    /// The DORDANOR user account a request is made for.
    /// </summary>
    public interface IUserAccount
    {
        string UserId { get; set; }
        string UserEmail { get; set; }
        string UserName { get; set; }
        SecureString SecurePassword { get; set; }
        string PasswordValidityPeriod { get; set; }
        int AccountStatus { get; set; }
        string IdentityProvider { get; set; }
    }
}
