/*
 * Adapts platform records from an IConnectionService into IPlatform objects for the application.
 * Queries and change notifications map each record the same way: the name comes from the
 * identifier Id, connection types are translated one for one, and the state is derived from
 * whether None appears. The constructor subscribes to the source's change event and then runs the
 * handler once itself. No outside handler can be attached to ConnectedPlatformsListChanged before
 * the constructor returns, so that first list is built but not delivered.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;


namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class PlatformConnectionService : IPlatformConnectionService
    {
        /// <summary>
        /// Assigned once in the constructor and used by both the query and the change handler.
        /// </summary>
        private IConnectionService _connectedPlatforms;
        public event EventHandler<List<IPlatform>> ConnectedPlatformsListChanged;
        

        public PlatformConnectionService(IConnectionService connectedPlatforms)
        {
            _connectedPlatforms = connectedPlatforms;
            _connectedPlatforms.CsConnectedPlatformsListChanged += OnConnectedPlatformsListChanged;
            // The handler ignores its arguments and queries the source again, so passing nulls is
            // enough to build the initial list.
            OnConnectedPlatformsListChanged(null, null);
        }

        public Task<List<IPlatform>> GetConnectedPlatformsAsync(CancellationToken cancellationToken, IProgress<ConnectionProgressResult> progress)
        {
            var appPlatforms = new List<IPlatform>();

            var tcs = new TaskCompletionSource<List<IPlatform>>();

            try
            {
                // The source result is enumerated at once with ToList, so the mapping runs on the
                // caller's thread and the returned task is already complete.
                var foreignPlatforms = _connectedPlatforms.GetConnectedPlatformsAsync().ToList();

                foreach (var foreignPlatform in foreignPlatforms)
                {
                    // An unrecognised connection type throws inside the translation, which faults
                    // the task for the whole list rather than skipping one platform.
                    List<PlatformConnectionType> connectionTypes = this.ResolveForeignConnectionType(foreignPlatform.ConnectionTypes);
                    appPlatforms.Add(new DragonProduct
                    {
                        Name = foreignPlatform.PlatformIdentifier.Id,
                        AvailableConnectionTypes = connectionTypes,
                        ConnectionState = this.GetConnectionState(foreignPlatform.ConnectionTypes),
                    });
                }

                tcs.TrySetResult(appPlatforms);
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Translates the types again, independently of the caller's own translation. Any None
        /// gives Disconnected and everything else gives Connected: [Cradle, None] is Disconnected,
        /// while [Usb] or an empty list is Connected.
        /// </summary>
        private PlatformConnectionState GetConnectionState(
            IEnumerable<Services.IPS.ConnectionService.Common.ConnectionType> connectionTypes)
        {
            List<PlatformConnectionType> interfaceConnTypes = this.ResolveForeignConnectionType(connectionTypes);
            PlatformConnectionState tempState = PlatformConnectionState.Disconnected;
            //the following assumes that each assettype will have a SINGLE connection statuses
            //this may be an oversimplification
            if (interfaceConnTypes.Contains(PlatformConnectionType.None))
            {
                tempState = PlatformConnectionState.Disconnected;
            }
            else
            {
                tempState = PlatformConnectionState.Connected;
            }
            return tempState;
        }

        /// <summary>
        /// Rebuilds the full list from a fresh query on every change. An exception here, such as an
        /// unknown connection type, propagates to whatever raised the source event, or out of the
        /// constructor.
        /// </summary>
        private void OnConnectedPlatformsListChanged(object sender, IEnumerable<PlatformInformation> foreignPlatforms)
        {
            var foreignPlatformList = _connectedPlatforms.GetConnectedPlatformsAsync().ToList();
            var appPlatformList = new List<IPlatform>();
            foreach (var platform in foreignPlatformList)
            {
                appPlatformList.Add(new DragonProduct
                {
                    Name = platform.PlatformIdentifier.Id,
                    AvailableConnectionTypes = ResolveForeignConnectionType(platform.ConnectionTypes),
                    ConnectionState = GetConnectionState(platform.ConnectionTypes),
                });
            }

            // Raised only when someone has subscribed; each subscriber receives a newly built
            // list.
            if (ConnectedPlatformsListChanged != null)
            {
                ConnectedPlatformsListChanged(this, appPlatformList);
            }
        }

        /// <summary>
        /// Keeps the input's order and duplicates, giving one output entry per input value; any
        /// value outside the listed cases aborts the whole translation with
        /// ArgumentOutOfRangeException.
        /// </summary>
        private List<PlatformConnectionType> ResolveForeignConnectionType(IEnumerable<ConnectionType> foreignTypes)
        {
            var interfaceTypes = new List<PlatformConnectionType>();

            foreach (var connType in foreignTypes)
            {
                switch (connType)
                {
                    case ConnectionType.None:
                        interfaceTypes.Add(PlatformConnectionType.None);
                        break;
                    case ConnectionType.Cradle:
                        interfaceTypes.Add(PlatformConnectionType.Cradle);
                        break;
                    case ConnectionType.Wcf:
                        interfaceTypes.Add(PlatformConnectionType.NamedPipes);
                        break;
                    case ConnectionType.HttpRestJson:
                        interfaceTypes.Add(PlatformConnectionType.Network);
                        break;
                    case ConnectionType.WinUsb:
                        interfaceTypes.Add(PlatformConnectionType.Usb);
                        break;
                    case ConnectionType.ComPort:
                        interfaceTypes.Add(PlatformConnectionType.Serial);
                        break;
                    case ConnectionType.Snap:
                        interfaceTypes.Add(PlatformConnectionType.Dragon);
                        break;
                    case ConnectionType.All:
                        interfaceTypes.Add(PlatformConnectionType.All);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return interfaceTypes;
        }
    }
}
