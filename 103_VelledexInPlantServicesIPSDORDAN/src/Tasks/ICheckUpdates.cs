using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks
{
    /// <summary>
    /// A task that checks for updates, local contents, entitlements, licences or contracts; the request sender resolves it by connection name.
    /// </summary>
    public interface ICheckUpdates : IDordanorTask<DordanorCheckUpdatesRequestSpecifier>
    {
    }
}
