using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks
{
    /// <summary>
    /// A task that gets the default components of a platform; the request sender resolves it by connection name.
    /// </summary>
    public interface IGetDefaultComponents : IDordanorTask<DordanorGetDefaultComponentsRequestSpecifier>
    {
    }
}
