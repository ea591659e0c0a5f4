using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks
{
    /// <summary>
    /// A task that registers a platform's components; the request sender resolves it by connection name.
    /// </summary>
    public interface IRegisterComponents : IDordanorTask<DordanorRegisterComponentsRequestSpecifier>
    {
    }
}
