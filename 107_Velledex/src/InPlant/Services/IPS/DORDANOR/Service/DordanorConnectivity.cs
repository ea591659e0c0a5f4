/*
 * Checks whether the configured Dordanor endpoint answers and reports the outcome as a
 * ServiceConnectionState. TryConnectToDORDANOR reads the endpoint from the Dordanor settings and
 * passes it to GetServiceResponse. GetServiceResponse downloads the endpoint with
 * WebClientWithTimeout and maps success or failure to a state. Failures are logged through a
 * DordanorLogger resolved from the container and come back as a state value.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Unity;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Service
{
    public class DordanorConnectivity
    {
        #region Fields and properties

        private readonly IUnityContainer _serviceContainer;
        private IDordanorLogger _logger;

        private readonly ISettings _settings = new AppConfigSettings(Configuration.Dordanor);

        /// <summary>
        /// Connected and UpdateAvailable equal Discovered (0), and NoConnectionToDordanor equals
        /// Faulted (2), so comparisons with either name match. ToString on such a value may return
        /// any of its names.
        /// </summary>
        public enum ServiceConnectionState
        {
            Discovered,
            NotFound,
            Faulted,
            Cancelled,
            NoInternet,
            // The names the callers check for: the service answered, or it did not.
            Connected = Discovered,
            UpdateAvailable = Discovered,
            NoConnectionToDordanor = Faulted
        } ;

        #endregion

        #region Constructor

        public DordanorConnectivity(IUnityContainer container)
        {
            _serviceContainer = container;
            // Resolves the concrete DordanorLogger type, not the interface.
            _logger = _serviceContainer.Resolve<DordanorLogger>();
        }

        #endregion

        #region Public methods 

        /// <summary>
        /// Reads the endpoint from the Dordanor configuration section; a missing or malformed value
        /// throws from the Uri constructor before the try block, so it is not turned into Faulted.
        /// </summary>
        public async Task<ServiceConnectionState> TryConnectToDORDANOR()
        {
            Uri serviceEndpointUri =
                new Uri(_settings.GetValue("DordanorServiceEndpoint"));

            try
            {
                CancellationTokenSource cts = new CancellationTokenSource();

                // GetServiceResponse contains no await, so this call completes synchronously on
                // the calling thread and blocks while the download runs.
                var serviceResponse =
                       await GetServiceResponse(serviceEndpointUri.ToString());

                return serviceResponse;
            }
            catch (OperationCanceledException oce)
            {
                // This catch must come before the general one below; any other exception, such as
                // a non-WebException escaping GetServiceResponse, becomes Faulted.
                _logger.Log("Service discovery is taking too long, cancelled after 5 secs." + oce.Message);
                return ServiceConnectionState.Cancelled;
            }
            catch (Exception e)
            {
                _logger.Log("Service discovery faulted." + e);
                return ServiceConnectionState.Faulted;
            }

        }

        public async Task<ServiceConnectionState> GetServiceResponse(String uriStr)
        {

            // Built outside the try, so a relative or malformed string throws UriFormatException
            // to the caller; when called from TryConnectToDORDANOR, that ends as Faulted.
            Uri uri = new Uri(uriStr, UriKind.Absolute);

            // Now, requesting availability of the provider service
            try
            {
                WebClientWithTimeout client = new WebClientWithTimeout();

                // Any response body counts as success; the content is discarded, and only the
                // absence of an exception yields Discovered.
                client.DownloadString(uri);

                return ServiceConnectionState.Discovered;
            }
            catch (WebException ex)
            {
                // Both branches log the message and return Faulted. Connect failures, timeouts and
                // every other WebException status, such as an HTTP error response, therefore give
                // the same result.
                if (ex.Status == WebExceptionStatus.ConnectFailure
                    || ex.Status == WebExceptionStatus.Timeout)
                {
                    _logger.Log(ex.Message);
                    return ServiceConnectionState.Faulted;
                }

                _logger.Log(ex.Message);
                return ServiceConnectionState.Faulted;
            }
        }
        #endregion
    }
}
