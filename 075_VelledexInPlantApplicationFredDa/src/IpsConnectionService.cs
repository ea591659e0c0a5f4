/*
 * Adapts an injected IConnectionService's platform information into FRED's IPlatform list and
 * re-raises its change notifications. The constructor subscribes to
 * CsConnectedPlatformsListChanged and runs the handler once straight away. That first run queries
 * the service but raises ConnectedPlatformsListChanged only if a handler is already attached.
 * GetConnectedPlatformsAsync and the handler both build one DragonProduct per PlatformInformation,
 * map the foreign connection types through ResolveForeignConnectionType, and derive the state
 * through GetConnectionState. GetConnectedPlatformsAsync does all its work synchronously and
 * returns an already-completed task that carries either the list or the exception.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    /// <summary>
    /// Adapter to obtain a list of connected platforms must be injected into this interface.
    /// </summary>
    public class IpsConnectionService : IPlatformConnectionService
    {
        /// <summary>
        /// Event fires when the list of connected platforms changes.
        /// </summary>
        public event EventHandler<List<IPlatform>> ConnectedPlatformsListChanged;

        /// <summary>
        /// connectionService is dereferenced right away when subscribing, so a null argument fails
        /// during construction.
        /// </summary>
        public IpsConnectionService(IConnectionService connectionService)
        {
            _connectionService = connectionService;
            _connectionService.CsConnectedPlatformsListChanged += OnConnectedPlatformsListChanged;
            // Both arguments are null here, and the handler ignores them because it re-queries the
            // service itself.
            OnConnectedPlatformsListChanged(null, null);
        }

        #region Public Methods


        /// <summary>
        /// Obtain the information about connected platforms from the IP&S IConnectionService Interfce.
        /// </summary>
        /// <returns></returns>
        public Task<List<IPlatform>> GetConnectedPlatformsAsync(CancellationToken cancellationToken,
            IProgress<ConnectionProgressResult> progress)
        {
            List<IPlatform> platforms = new List<IPlatform>();
            var tcs = new TaskCompletionSource<List<IPlatform>>();

            // An exception raised while building the list, including ArgumentOutOfRangeException
            // for an unmapped connection type, is stored in the task rather than thrown. It
            // therefore surfaces when the task is awaited.
            try
            {
                // ToList enumerates the service's result once, so the loop works on a fixed
                // snapshot.
                var connectedPlatforms = _connectionService.GetConnectedPlatformsAsync().ToList();
                foreach (PlatformInformation connectedPlatform in connectedPlatforms)
                {
                    // The mapped list feeds AvailableConnectionTypes, while GetConnectionState
                    // maps the same foreign types again on its own.
                    var connectionTypes = ResolveForeignConnectionType(connectedPlatform.ConnectionTypes);
                    platforms.Add(new DragonProduct
                    {
                        Id = connectedPlatform.PlatformIdentifier.Id,
                        AvailableConnectionTypes = connectionTypes,
                        ConnectionState =
                            GetConnectionState(connectedPlatform.ConnectionTypes)
                    });
                }
                // The completion source is new and set only once, so TrySetResult always succeeds
                // here.
                tcs.TrySetResult(platforms);
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task;
        }

        #endregion

        #region Private Methods

        private PlatformConnectionState GetConnectionState(IEnumerable<ConnectionType> connectionTypes)
        {
            var converted = ResolveForeignConnectionType(connectionTypes);
            PlatformConnectionState state;
            // ResolveForeignConnectionType always returns a new list, so the decision rests on the
            // count. For example, [None] maps to one entry and gives Connected, while an empty
            // input gives NotConnected.
            if (converted == null || converted.Count == 0)
            {
                state = PlatformConnectionState.NotConnected;
            }
            else
            {
                state = PlatformConnectionState.Connected;
            }
            return state;
        }

        /// <summary>
        /// Handles "OnConnectedPlatformsListchanged" evemt from the IP&S platform API.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConnectedPlatformsListChanged(object sender, IEnumerable<PlatformInformation> e)
        {
            // The event payload e is ignored. The service is queried again, so subscribers get the
            // same shape of list that GetConnectedPlatformsAsync returns.
            List<IPlatform> platforms = new List<IPlatform>();
            // No try/catch here, so a mapping exception propagates back to whatever raised the
            // foreign event.
            var connectedPlatforms = _connectionService.GetConnectedPlatformsAsync().ToList();
            foreach (PlatformInformation connectedPlatform in connectedPlatforms)
            {
                platforms.Add(new DragonProduct
                {
                    Id = connectedPlatform.PlatformIdentifier.Id,
                    AvailableConnectionTypes = ResolveForeignConnectionType(connectedPlatform.ConnectionTypes),
                    ConnectionState = GetConnectionState(connectedPlatform.ConnectionTypes)
                });
            }

            // The event is raised only when at least one handler is attached.
            if (ConnectedPlatformsListChanged != null)
            {
                ConnectedPlatformsListChanged(this, platforms);
            }

        }

        /// <summary>
        /// Maps each foreign type one-to-one, keeping order and duplicates. For example, [Usb,
        /// TcpWiFi] becomes [Usb, Wifi], TcpCellular becomes Socket and Any becomes All. Empty
        /// input gives an empty list.
        /// </summary>
        private List<PlatformConnectionType> ResolveForeignConnectionType(
            IEnumerable<ConnectionType> foreignTypes)
        {
            List<PlatformConnectionType> retValue = new List<PlatformConnectionType>();

            foreach (var foreignType in foreignTypes)
            {
                switch (foreignType)
                {
                    case ConnectionType.None:
                        retValue.Add(PlatformConnectionType.None);
                        break;
                    case ConnectionType.Usb:
                        retValue.Add(PlatformConnectionType.Usb);
                        break;
                    case ConnectionType.TcpEthernet:
                        retValue.Add(PlatformConnectionType.Ethernet);
                        break;
                    case ConnectionType.Serial:
                        retValue.Add(PlatformConnectionType.Serial);
                        break;
                    case ConnectionType.TcpWiFi:
                        retValue.Add(PlatformConnectionType.Wifi);
                        break;
                    case ConnectionType.TcpBluetooth:
                        retValue.Add(PlatformConnectionType.Bluetooth);
                        break;
                    case ConnectionType.TcpCellular:
                        retValue.Add(PlatformConnectionType.Socket);
                        break;
                    case ConnectionType.Any:
                        retValue.Add(PlatformConnectionType.All);
                        break;
                    default:
                        // A value not listed above aborts the whole conversion, so no partial list
                        // is returned.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return retValue;
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Set once in the constructor. Because the service holds a handler delegate to this
        /// object, this object stays reachable for as long as that subscription remains.
        /// </summary>
        private IConnectionService _connectionService;

        #endregion
    }
}
