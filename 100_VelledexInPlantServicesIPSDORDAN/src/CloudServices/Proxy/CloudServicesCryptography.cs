using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Unity;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy
{
    /// <summary>
    /// Sends the cloud tasks' requests to the DORDANOR web service at DordanorServiceEndpoint
    /// (Dordanor.config), through a channel from ProxyFactory, one channel per call, with the
    /// DordanorDefaultTimeout. Credentials go through the service's crypto operation.
    /// </summary>
    public class CloudServicesCryptography
    {
        private const string _infoId = "CloudServicesCryptography";
        private readonly IUnityContainer _container;

        public CloudServicesCryptography(IUnityContainer container)
        {
            _container = container;
        }

        public Task<Response> ProcessRequest(Request request)
        {
            return Call(service => service.ProcessRequest(request));
        }

        public Task<Response> ProcessRequestWithCrypto(Request request)
        {
            return Call(service => service.ProcessRequestWithCrypto(request));
        }

        public Task<ResponseFile> ProcessGetContent(FileRequest fileRequest)
        {
            return Call(service => service.ProcessGetContent(fileRequest));
        }

        public Task<DeliveryStatusResponse> ProcessDeliveryStatus(ContentDeliveryStatusRequest contentDeliveryStatusRequest)
        {
            return Call(service => service.ProcessDeliveryStatus(contentDeliveryStatusRequest));
        }

        private Task<T> Call<T>(Func<IVelledexCloudServices, T> operation)
        {
            return Task.Run(() =>
            {
                var endpoint = new AppConfigSettings(Configuration.Dordanor).GetValue("DordanorServiceEndpoint");
                var factory = new ProxyFactory<IVelledexCloudServices>();
                var service = factory.CreateProxy(endpoint, new TimeoutVariables().DordanorCurrentTimeout);
                var channel = (ICommunicationObject)service;
                try
                {
                    var result = operation(service);
                    channel.Close();
                    return result;
                }
                catch (Exception ex)
                {
                    channel.Abort();
                    if (_container.IsRegistered<IDordanorLogger>())
                    {
                        _container.Resolve<IDordanorLogger>().LogException(_infoId, ex);
                    }

                    throw;
                }
                finally
                {
                    factory.CloseProxy();
                }
            });
        }
    }
}
