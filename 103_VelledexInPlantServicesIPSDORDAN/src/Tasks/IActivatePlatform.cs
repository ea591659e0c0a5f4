using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks
{
    /// <summary>
    /// A task that activates a platform, online or with an offline key; the request sender resolves it by connection name.
    /// </summary>
    public interface IActivatePlatform : IDordanorTask<DordanorActivatePlatformRequestSpecifier>
    {
    }
}
