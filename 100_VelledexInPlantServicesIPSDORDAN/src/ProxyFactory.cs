/*
 * Creates WCF client channels of type T over BasicHttpBinding for a given address and timeout, and
 * closes them together. CreateProxy builds a binding through InitializeHttpClient, makes a
 * separate ChannelFactory for it, records that factory and keeps the new channel as Client.
 * OpenProxy works on this factory itself, not on the channels from CreateProxy, and logs failures
 * instead of throwing. CloseProxy closes or aborts this factory and every recorded one, which also
 * ends the channels they made, then clears the list.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
    public class ProxyFactory<T> : ChannelFactory<T>
    {
        public T _channel;

        public ProxyFactory()
            : base(typeof(T))
        {
            InitializeEndpoint((string)null, null);
        }

        private IDordanorLogger _logger = new DordanorLogger();
        private readonly ISettings _settings = new AppConfigSettings(Configuration.Dordanor);
        /// <summary>
        /// Grows by one factory per CreateProxy call until CloseProxy closes and clears them.
        /// </summary>
        private readonly List<ChannelFactory<T>> _channelFactories = new List<ChannelFactory<T>>();

        /// <summary>
        /// The channel comes from a new ChannelFactory built for this endpoint, not from this
        /// factory; the last channel created is kept in _channel and exposed as Client.
        /// </summary>
        public T CreateProxy(string endpointStr, TimeSpan requestTimeout)
        {
            _settings.GetValue("DordanorDefaultTimeout");

            try
            {
                var basicHttpBinding = InitializeHttpClient(endpointStr, requestTimeout);
                var endpointAddress = new EndpointAddress(endpointStr);
                var channelFactory = new ChannelFactory<T>(basicHttpBinding, endpointAddress);
                _channelFactories.Add(channelFactory);
                // Each call overwrites _channel, so Client returns only the latest channel;
                // earlier ones stay open until CloseProxy closes their factories.
                _channel = channelFactory.CreateChannel();
                return _channel;
            }
            catch (EndpointNotFoundException ep)
            {
                throw ep;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public T Client { get { return _channel; } }

        public void OpenProxy(string _id)
        {
            try
            {
                if (State != CommunicationState.Created)
                {
                    Open();     //opens DordanorDataProviders proxy to allow DORDANOR communication
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the caller's id and not rethrown.
                _logger.LogException(_id, ex);
            }
        }

        public void CloseProxy()
        {
            try
            {
                try
                {
                    // A failed graceful close is ignored; the finally block still aborts this
                    // factory and releases each recorded one.
                    Close();
                }
                catch
                {
                } 
                finally
                {
                    Abort();
                    foreach (var factory in _channelFactories)
                    {
                        // A factory that fails to close is aborted instead, so one failure does
                        // not stop the loop.
                        try { factory.Close(); } catch { factory.Abort(); }
                    }
                    // Clearing means a later CloseProxy does not close the same factories again.
                    _channelFactories.Clear();
                }
            }
            catch
            {
            }
        }

        protected override ServiceEndpoint CreateDescription()
        {
            return base.CreateDescription();
        }

        public BasicHttpBinding InitializeHttpClient(string address, TimeSpan reqestTimeout)
        {   
            TimeoutVariables timeoutVariables = new TimeoutVariables();

            // Buffer and message limits are set to Int32.MaxValue so large replies are not
            // rejected by size; the single timeout is used for open, close, send and receive.
            BasicHttpBinding binding = new BasicHttpBinding
            {
                MaxBufferSize = Int32.MaxValue,
                MaxBufferPoolSize = 2147483647,
                MaxReceivedMessageSize = 2147483647,
                OpenTimeout = reqestTimeout,
                CloseTimeout = reqestTimeout,
                SendTimeout = reqestTimeout,
                ReceiveTimeout = reqestTimeout
            };

            // The scheme test ignores case and must check https first, because every https address
            // also starts with http; https gets transport security without client credentials,
            // while other schemes keep the binding's default mode.
            if (address.ToLower().StartsWith("https"))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }
            else if (address.ToLower().StartsWith("http"))
            {
                binding.Security.Mode = BasicHttpSecurityMode.None;
            }
            return binding;
        }
    }
}
