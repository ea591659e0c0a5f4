using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects
{
    /// <summary>
    /// The outcome of a DORDANOR sign-in.
    /// </summary>
    public class AuthenticationServiceResult
    {
        public IUserAccount UserAccount { get; set; }
        public UserAuthenticationState State { get; set; }
        public string Message { get; set; }
    }
}
