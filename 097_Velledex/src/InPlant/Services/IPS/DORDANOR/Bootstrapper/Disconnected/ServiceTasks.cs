/*
 * Registers the disconnected-mode implementations of the DORDANOR task interfaces in a Unity
 * container, each under a name that starts with "disconnected". Where several implementations
 * share one interface, a suffix such as "_local" or "_import" tells them apart. Every registration
 * passes the container itself into the constructor of the class it creates. Callers resolve by
 * interface plus name, so a name built here and a name used by a caller must match exactly.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.Bootstrapper.Disconnected
{
    using System;
    using Unity;
    using Unity.Injection;

    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
    using Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks;
    using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks;
    
    /// <summary>
    /// Holds no fields, so one instance can register into any number of containers.
    /// </summary>
    public class ServiceTasks : IDordanorBootstrapper
    {

        /// <summary>
        /// Checks the container first, then adds fourteen named registrations. None of them sets a
        /// lifetime manager, so Unity uses its transient default and builds a new object on every
        /// resolve.
        /// </summary>
        public void RegisterTypes(IUnityContainer container)
        {
            // Runs before any registration, so a null container stops the method before the
            // container has been changed at all.
            CheckContainer(container);
            // The literal is already lower case, so every name below starts with exactly
            // "disconnected".
            var connectivityType = "disconnected".ToLower();

            // IAuthenticateUser, IActivatePlatform, IRegisterComponents and IGetDefaultComponents
            // each have a single disconnected implementation, so the bare "disconnected" name is
            // enough. InjectionConstructor(container) makes Unity pick the constructor that takes
            // one IUnityContainer and pass this container to it. The task can then resolve further
            // tasks from the container.
            container.RegisterType<IAuthenticateUser, AuthenticateDordanorUser>(connectivityType, new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            container.RegisterType<IActivatePlatform, ActivatePlatform>(connectivityType, new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            container.RegisterType<IRegisterComponents, RegisterComponents>(connectivityType, new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            container.RegisterType<IGetDefaultComponents, GetDefaultComponents>(connectivityType, new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            // Five ICheckUpdates implementations share one interface, and only the suffix tells
            // them apart, e.g. "disconnected_dordanor" for CheckUpdates and "disconnected_pc" for
            // CheckPcUpdates.
            container.RegisterType<ICheckUpdates, CheckUpdates>(connectivityType + "_dordanor", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            // Resolving ICheckUpdates with the name "disconnected_local" yields a
            // CheckLocalContents.
            container.RegisterType<ICheckUpdates, CheckLocalContents>(connectivityType + "_local", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            container.RegisterType<ICheckUpdates, CheckPcUpdates>(connectivityType + "_pc", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            container.RegisterType<ICheckUpdates, CheckContractDetails>(connectivityType + "_servicecontract", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            // ToLower on the already lower-case prefix leaves it unchanged, so the name is
            // "disconnected_platform".
            container.RegisterType<ICheckUpdates, CheckPlatformEntitlement>(connectivityType.ToLower() + "_platform", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            // The global:: qualified name fixes the type to Disconnected.Tasks. Both
            // Disconnected.Tasks and CloudServices.Tasks are imported, so a short name would be
            // ambiguous if both namespaces declared it.
            container.RegisterType<IGetContents, global::Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks.ImportContents>(connectivityType + "_import", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            container.RegisterType<IGetContents, global::Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks.ExportContents>(connectivityType + "_export", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            // The "_download" and "_downloadAndLicense" names both map to the same GetContents
            // class. Each resolve under either name builds the same kind of object.
            container.RegisterType<IGetContents, global::Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks.GetContents>(connectivityType + "_download", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            container.RegisterType<IGetContents, global::Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks.GetContents>(connectivityType + "_downloadAndLicense", new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });

            // Back to the bare "disconnected" name, because only one disconnected
            // UpdateContentDeliveryStatus is registered.
            container.RegisterType<IUpdateContentDeliveryStatus, global::Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks.UpdateContentDeliveryStatus>(connectivityType, new InjectionMember[]
                                                                                    {
                                                                                        new InjectionConstructor(container)
                                                                                    });


        }

        /// <summary>
        /// A null container raises an ArgumentException whose message is "container", rather than a
        /// failure partway through the registrations.
        /// </summary>
        private void CheckContainer(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentException("container");
            }
        }
    }
}
