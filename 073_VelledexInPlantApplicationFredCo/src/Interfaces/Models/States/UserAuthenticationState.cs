namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States
{
    /// <summary>
    /// Outcome of a sign-in.
    /// </summary>
    public enum UserAuthenticationState
    {
        NotAuthenticated,
        Authenticated,
        Successful,
        FailedAuthentication,
        FailedValidation
    }
}
