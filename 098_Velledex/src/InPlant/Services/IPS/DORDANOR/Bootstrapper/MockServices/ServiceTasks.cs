/*
 * Registers mock implementations of the service task interfaces in a Unity container under
 * lowercase names, so callers resolve them by name rather than by interface alone. Every
 * registration passes the container itself as the constructor argument through
 * InjectionConstructor. ICheckUpdates and IGetContents each get several implementations, told
 * apart only by a name suffix. CheckContainer runs first, so a null container stops the call
 * before anything is registered.
 */
using System;
using Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Unity;
using Unity.Injection;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Bootstrapper.MockServices
{
    public class ServiceTasks : IDordanorBootstrapper
    {
        public void RegisterTypes(IUnityContainer container)
        {
            CheckContainer(container);

            // ToLower keeps the name lowercase, so a lookup has to use the same lowercase form,
            // for example "mock" with suffixes added below.
            string serviceProviderName = "mock".ToLower();

            // Register main service tasks.
            container.RegisterType<IAuthenticateUser, AuthenticateDordanorUser>(serviceProviderName, new InjectionConstructor(container));
            container.RegisterType<IActivatePlatform, ActivatePlatform>(serviceProviderName, new InjectionConstructor(container));
            container.RegisterType<IRegisterComponents, RegisterComponents>(serviceProviderName, new InjectionConstructor(container));
            container.RegisterType<IGetDefaultComponents, GetDefaultComponents>(serviceProviderName, new InjectionConstructor(container));
            // The three ICheckUpdates names are "mock_dordanor", "mock_local" and
            // "disconnected_platform"; the last one does not use the mock prefix.
            container.RegisterType<ICheckUpdates, CheckUpdates>(serviceProviderName + "_dordanor", new InjectionConstructor(container));
            container.RegisterType<ICheckUpdates, CheckLocalContents>(serviceProviderName + "_local", new InjectionConstructor(container));
            container.RegisterType<ICheckUpdates, CheckPlatformEntitlement>("disconnected".ToLower() + "_platform", new InjectionConstructor(container));
            // The IGetContents names resolve as "mock_import", "mock_export" and "mock_download".
            container.RegisterType<IGetContents, ImportContents>(serviceProviderName + "_import", new InjectionConstructor(container));
            container.RegisterType<IGetContents, ExportContents>(serviceProviderName + "_export", new InjectionConstructor(container));
			container.RegisterType<IGetContents, GetContents>(serviceProviderName + "_download", new InjectionConstructor(container));
            container.RegisterType<IUpdateContentDeliveryStatus, UpdateContentDeliveryStatus>(serviceProviderName, new InjectionConstructor(container));
        }

        private void CheckContainer(IUnityContainer container)
        {
            if (container == null) throw new ArgumentException("container");
        }
    }
}
