using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks
{
    /// <summary>
    /// A task that gets, imports or exports contents; the request sender resolves it by connection name.
    /// </summary>
    public interface IGetContents : IDordanorTask<DordanorGetContentRequestSpecifier>
    {
    }
}
