using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks
{
    /// <summary>
    /// A task that signs a user in to DORDANOR (or pings the service); the request sender resolves it by connection name.
    /// </summary>
    public interface IAuthenticateUser : IDordanorTask<DordanorAuthenticateUserRequestSpecifier>
    {
    }
}
