using Unity;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /// <summary>
    /// Provides an interface to register types.
    /// </summary>
    public interface IDordanorBootstrapper
    {
        /// <summary>
        /// Implementation for registering a given type.
        /// </summary>
        void RegisterTypes(IUnityContainer container);
    }
}
