/*
 * Sets up a Unity container for the Dordanor service client and hands out the request sender built
 * from it. RegisterTypes stores the given container and registers six request and six response
 * payload types. It then registers the mock, disconnected and cloud bootstrappers, lets each add
 * its own types, and applies the helper's security protocol setting. GetService resolves the
 * request sender from the stored container, so RegisterTypes or the Container setter must run
 * first. WebClientWithTimeout is the HTTP client that DordanorConnectivity uses to probe the
 * service endpoint.
 */
using System;
using System.Net;
using System.Text;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Unity;
using Unity.Resolution;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Service
{
    public class DordanorBootstrapper : IDordanorBootstrapper
    {
        #region Fields and properties

        /// <summary>
        /// Set by CheckContainer or the Container setter and read by GetService, so it stays null
        /// until one of them runs.
        /// </summary>
        private IUnityContainer _serviceContainer;
        public IUnityContainer Container
        {
            get { return _serviceContainer; }
            set { _serviceContainer = value; }
        }
        #endregion

        #region Public methods

        public void RegisterTypes(IUnityContainer container)
        {
            // Throws ArgumentException on null; otherwise it stores the argument as the container
            // that every registration below writes into.
            CheckContainer(container);

            // Request payloads
            _serviceContainer.RegisterType<IDordanorRequestPayload,
                DordanorActivatePlatformRequestPayload>(
                    typeof (DordanorActivatePlatformRequestPayload).Name);

            // Each payload is a named registration keyed by its class name, so several
            // implementations share one interface and are resolved by name; registering an
            // existing name again replaces the earlier mapping.
            _serviceContainer.RegisterType<IDordanorRequestPayload,
                DordanorCheckUpdatesRequestPayload>(
                    typeof (DordanorCheckUpdatesRequestPayload).Name);

            _serviceContainer.RegisterType<IDordanorRequestPayload,
                DordanorContentdeliveryStatusRequestPayload>(
                    typeof (DordanorContentdeliveryStatusRequestPayload).Name);

            _serviceContainer.RegisterType<IDordanorRequestPayload,
                DordanorGetContentRequestPayload>(
                    typeof (DordanorGetContentRequestPayload).Name);

            _serviceContainer.RegisterType<IDordanorRequestPayload,
                DordanorRegisterComponentsRequestPayload>(
                    typeof (DordanorRegisterComponentsRequestPayload).Name);

            _serviceContainer.RegisterType<IDordanorRequestPayload,
                DordanorGetDefaultComponentsRequestPayload>(
                    typeof (DordanorGetDefaultComponentsRequestPayload).Name);

            //Response payloads
            _serviceContainer.RegisterType<IDordanorResponsePayload,
                DordanorActivatePlatformResponsePayload>(
                    typeof (DordanorActivatePlatformResponsePayload).Name);

            _serviceContainer.RegisterType<IDordanorResponsePayload,
                DordanorCheckUpdatesResponsePayload>(
                    typeof (DordanorCheckUpdatesResponsePayload).Name);

            _serviceContainer.RegisterType<IDordanorResponsePayload,
                DordanorContentdeliveryStatusResponsePayload>(
                    typeof (DordanorContentdeliveryStatusResponsePayload).Name);

            _serviceContainer.RegisterType<IDordanorResponsePayload,
                DordanorGetContentResponsePayload>(
                    typeof (DordanorGetContentResponsePayload).Name);

            _serviceContainer.RegisterType<IDordanorResponsePayload,
                DordanorRegisterComponentsResponsePayload>(
                    typeof (DordanorRegisterComponentsResponsePayload).Name);

            _serviceContainer.RegisterType<IDordanorResponsePayload,
                DordanorGetDefaultComponentsResponsePayload>(
                    typeof (DordanorGetDefaultComponentsResponsePayload).Name);

            // The cast to the concrete UnityContainer throws InvalidCastException if the caller
            // passed any other IUnityContainer implementation.
            RegisterServiceProviderTasks((UnityContainer) _serviceContainer);
            RegisterSecurity((UnityContainer)_serviceContainer);
        }

        public void RegisterServiceProviderTasks(UnityContainer container)
        {
            // ToLower leaves these lowercase literals unchanged, so the keys are exactly mock,
            // disconnected and cloud.
            container.RegisterType<IDordanorBootstrapper,
                Bootstrapper.MockServices.ServiceTasks>("mock".ToLower());

            container.RegisterType<IDordanorBootstrapper,
                Bootstrapper.Disconnected.ServiceTasks>("disconnected".ToLower());

            container.RegisterType<IDordanorBootstrapper,
                Bootstrapper.CloudServices.ServiceTasks>("cloud".ToLower());

            // Resolving works only after the three registrations above; each resolved bootstrapper
            // then adds its own types to this same container, in the order mock, disconnected,
            // cloud.
            container.Resolve<IDordanorBootstrapper>("mock".ToLower())
                .RegisterTypes(container);

            container.Resolve<IDordanorBootstrapper>("disconnected".ToLower())
                .RegisterTypes(container);

            container.Resolve<IDordanorBootstrapper>("cloud".ToLower())
                .RegisterTypes(container);
        }

        public IDordanorRequestSender GetService()
        {
            // Throws ArgumentException if no container has been stored yet.
            CheckContainer(_serviceContainer);

            // The override passes the stored container to a constructor parameter named container
            // on whatever type is mapped to IDordanorRequestSender.
            return _serviceContainer
                .Resolve<IDordanorRequestSender>(
                    new ParameterOverride("container", _serviceContainer));
        }

        #endregion

        #region Private methods

        private void CheckContainer(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentException("container");
            }

            _serviceContainer = container;
        }

        private void RegisterSecurity(UnityContainer container)
        {
            DordanorServicesHelper.SetServiceSEcurityProtocol();
        }

        #endregion
    }

    public class WebClientWithTimeout : WebClient
    {
        /// <summary>
        /// WebClient calls this for every request it creates, so each download through this client
        /// gets the settings below.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            DordanorServicesHelper.SetServiceSEcurityProtocol();
            // A null Proxy sends the request directly, bypassing any system proxy.
            Proxy = null;
            Encoding = Encoding.UTF8;
            UseDefaultCredentials = true;
            WebRequest wr = base.GetWebRequest(address);
            // 2*60*1000 = 120000 ms, which is two minutes; WebRequest.Timeout governs synchronous
            // calls such as the DownloadString in GetServiceResponse.
            wr.Timeout = 2*60*1000;
            return wr;
        }
    }
}
