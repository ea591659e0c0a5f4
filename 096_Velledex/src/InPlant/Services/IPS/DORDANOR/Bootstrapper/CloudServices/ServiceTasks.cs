/*
 * Registers the cloud implementations of the Dordanor task interfaces in a Unity container, so
 * callers can pick one by interface plus a name key. The keys are "cloud" or "cloud_" followed by
 * a suffix, except the ping authenticator, which uses the bare name "ping" and one shared
 * instance. Every registration hands the same container to the implementation's constructor. A
 * single cryptography object is also created and registered. RegisterTypes must run before any of
 * these names can be resolved.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.Bootstrapper.CloudServices
{
    using System;
    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
    using Unity;
    using Unity.Injection;
    using Unity.Lifetime;
    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
    using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks;
    using IPS.DORDANOR.CloudServices.Proxy;

    /// <summary>
    /// ServiceTasks
    /// </summary>
    public class ServiceTasks : IDordanorBootstrapper
    {       
        /// <summary>
        /// RegisterTypes
        /// </summary>
        /// <param name="container">container</param>
        public void RegisterTypes(IUnityContainer container)
        {
            // Runs before any registration, so a null container throws and leaves nothing
            // half-registered.
            CheckContainer(container);

            // Every key below is built from this lowercase prefix, so a resolver must ask for the
            // same lowercase name plus suffix; Unity name matching is case-sensitive, so
            // "Cloud_dordanor" would not find "cloud_dordanor".
            string environment = "Cloud".ToLower();
            // InjectionConstructor(container) makes Unity use the constructor that takes the
            // container and pass in this same container, so each task can resolve other
            // registrations later. With no lifetime manager, each resolve builds a new instance.
            container.RegisterType<IAuthenticateUser, AuthenticateDordanorUser>(environment, new InjectionConstructor(container));
            container.RegisterType<IActivatePlatform, ActivatePlatform>(environment, new InjectionConstructor(container));
            container.RegisterType<IRegisterComponents, RegisterComponents>(environment, new InjectionConstructor(container));
            container.RegisterType<IGetDefaultComponents, GetDefaultComponents>(environment, new InjectionConstructor(container));

            // All six implementations share ICheckUpdates, so only the name tells them apart. For
            // example, resolving ICheckUpdates with "cloud_pc" returns CheckPcUpdates.
            container.RegisterType<ICheckUpdates, CheckUpdates>(environment + "_dordanor", new InjectionConstructor(container));
            container.RegisterType<ICheckUpdates, CheckLocalContents>(environment + "_local", new InjectionConstructor(container));
            // The prefix is already lowercase, so the key is still "cloud_platform".
            container.RegisterType<ICheckUpdates, CheckPlatformEntitlement>(environment.ToLower() + "_platform", new InjectionConstructor(container));
            container.RegisterType<ICheckUpdates, CheckPcUpdates>(environment + "_pc", new InjectionConstructor(container));
            container.RegisterType<ICheckUpdates, CheckContentLicense>(environment + "_license", new InjectionConstructor(container));
            container.RegisterType<ICheckUpdates, CheckContractDetails>(environment + "_servicecontract", new InjectionConstructor(container));

            container.RegisterType<IGetContents, ImportContents>(environment + "_import", new InjectionConstructor(container));
            container.RegisterType<IGetContents, ExportContents>(environment + "_export", new InjectionConstructor(container));

            container.RegisterType<IGetContents, GetContents>(environment + "_download", new InjectionConstructor(container));
            // The key keeps its capital L, so callers must write "cloud_downloadAndLicense"
            // exactly.
            container.RegisterType<IGetContents, GetContentsAndLicense>(environment + "_downloadAndLicense", new InjectionConstructor(container));

            container.RegisterType<IUpdateContentDeliveryStatus, UpdateContentDeliveryStatus>(environment, new InjectionConstructor(container));
            container.RegisterType<IUpdateContentDeliveryStatus, SyncronizeContentStatus>(environment + "_trexSync", new InjectionConstructor(container));

            // Added for the ping Service completion.
            container.RegisterType<IAuthenticateUser, PingDordanorService>("ping", new ContainerControlledLifetimeManager(), new InjectionConstructor(container));

            // Built right here from the container, unlike the registrations above, which are built
            // only when resolved.
            var cryptographyInstance = new CloudServicesCryptography(container);

            // With no name given, this is registered under the default name for its type,
            // CloudServicesCryptography. Every resolve returns this one object, held by the
            // container.
            container.RegisterInstance(cryptographyInstance, new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// CheckContainer
        /// </summary>
        /// <param name="container">container</param>
        private void CheckContainer(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentException("container");
            }
        }
    }
}
