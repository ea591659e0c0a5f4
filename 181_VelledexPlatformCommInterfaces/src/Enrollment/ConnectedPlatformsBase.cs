/*
 * Keeps a local list of connected platforms, fed by a client's report events, and hands out
 * snapshots of it as Platform objects. The constructor subscribes to the report event before
 * calling Connect, so a report raised during Connect already reaches the handler. It then finishes
 * the base class's initialization. Each report replaces the whole cache inside
 * Sync.ExecuteSynchronized and then raises ConnectedPlatformsListChanged outside that call.
 * Disposing this object disposes the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;

namespace Velledex.PlatformComm.Interfaces.Enrollment
{
    public class ConnectedPlatformsBase : DisposableResourceBase, IConnectedPlatforms
    {
        # region Properties/Variables/...

        # region Delegates

        public event EventHandler<EventArgs> ConnectedPlatformsListChanged;

        # endregion

        # region Attributes

        readonly IConnectedPlatformsClient _connectedPlatformsClient;
        readonly List<PlatformInfo> _cache = new List<PlatformInfo>();

        # endregion

        # endregion

        # region Methods

        # region Public

        # region Constructors

        public ConnectedPlatformsBase(IConnectedPlatformsClient connectedPlatformsClient)
        {
            if (connectedPlatformsClient == null)
            {
                throw new ArgumentNullException("connectedPlatformsClient");
            }

            _connectedPlatformsClient = connectedPlatformsClient;
            _connectedPlatformsClient.ConnectedPlatformsReported += ConnectedPlatformsClientConnectedPlatformsReported;
            _connectedPlatformsClient.Connect();

            Sync.FinishInitialization();
        }

        # endregion

        # region IConnectedPlatforms Members

        public IEnumerable<Platform> GetConnectedPlatforms()
        {
            // ToList inside the lambda builds the list during this call, so callers get their own
            // list that later reports don't change.
            return Sync.ExecuteEnsuringNotDisposed(() => _cache.Select(pi => new Platform(new Requests.PlatformId(pi.Name), pi.AvailableConnectionTypes, pi.PlatformType)).ToList());
        }

        # endregion

        # endregion

        # region Protected methods

        protected override void HandleDisposing()
        {
            _connectedPlatformsClient.Dispose();
        }

        // Sync - handlers

        private void ConnectedPlatformsClientConnectedPlatformsReported(object sender, ConnectedPlatformsReportedEventArgs e)
        {
            Sync.ExecuteSynchronized(() =>
            {
                // Clear then AddRange replaces the contents rather than merging, so a report with
                // no platforms empties the cache.
                _cache.Clear();
                _cache.AddRange(e.PlatformInfos);
            });

            // Raised for every report, even when the reported list equals the previous one.
            OnConnectedPlatformsListChanged();
        }

        # endregion

        # region Private methods

        private void OnConnectedPlatformsListChanged()
        {
            // Copying to a local means a handler removed between the null check and the call can't
            // leave a null delegate to invoke.
            var handler = ConnectedPlatformsListChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        # endregion

        # endregion
    }
}
