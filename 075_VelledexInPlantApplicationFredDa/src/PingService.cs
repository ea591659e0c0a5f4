/*
 * Checks network reachability in two ways. One method pings an address in a loop and reports the
 * running tally to a progress sink until cancelled. The other probes the DORDANOR service once and
 * records the outcome in static fields of DordanorConnectionInfo, where callers read it instead of
 * getting a return value.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Services.IPS.DORDANOR.Service;

using Unity;

using IPAddress = System.Net.IPAddress;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class PingService
    {
        /// <summary>
        /// This method provides a indefinite connectivity check, that publishes its progress to the caller. 
        /// </summary>
        /// <param name="address">The address to ping.</param>
        /// <param name="timeout">The number of milliseconds to wait for a reply.</param>
        /// <param name="delayBetweenPings">Delay between pings (in milliseconds).</param>
        /// <param name="progress">The instance that reports progress back to the caller.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public static async Task ContinuousPingAsync(IPAddress address, int timeout, int delayBetweenPings, IProgress<PingResult> progress, CancellationToken cancellationToken)
        {
            Ping ping = new Ping();
            // One PingResult accumulates every reply and the same object is reported each round,
            // so receivers see a growing history rather than a single reply.
            var pingResult = new PingResult(address);
            // Cancellation is checked only here. The delay below does not take the token, so a
            // cancel during the delay ends the loop only after the delay finishes, and exceptions
            // from the send propagate to the awaiting caller.
            while (!cancellationToken.IsCancellationRequested)
            {
                PingReply reply = await ping.SendPingAsync(address, timeout).ConfigureAwait(false);
                pingResult.AddResult(reply);

                progress.Report(pingResult);

                await Task.Delay(delayBetweenPings).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Because the method is async void, the caller cannot await it or observe errors, so every
        /// exception is caught below. The container is stored in shared state before the connection
        /// attempt starts.
        /// </summary>
        public static async void PingDordanor(IUnityContainer container)
        {
            Common.Helpers.DordanorConnectionInfo.Container = container;

            try
            {
                DordanorConnectivity cs = new DordanorConnectivity(container);

                DordanorConnectivity.ServiceConnectionState state = await cs.TryConnectToDORDANOR().ConfigureAwait(false);

                if (state == DordanorConnectivity.ServiceConnectionState.UpdateAvailable)
                {
                    Common.Helpers.DordanorConnectionInfo.IsConnectedToDordanor = true;
                    Common.Helpers.DordanorConnectionInfo.InternetConnection = true;
                }
                else if (state == DordanorConnectivity.ServiceConnectionState.NoConnectionToDordanor)
                {
                    Common.Helpers.DordanorConnectionInfo.IsConnectedToDordanor = false;
                    Common.Helpers.DordanorConnectionInfo.InternetConnection = false;
                }
                else
                {
                    // Other states clear only the DORDANOR flag and leave InternetConnection
                    // unchanged.
                    Common.Helpers.DordanorConnectionInfo.IsConnectedToDordanor = false;
                }
            }
            catch (Exception)
            {
                Common.Helpers.DordanorConnectionInfo.IsConnectedToDordanor = false;
            }
        }
    }
}
