/*
 * Keeps a list of connected platforms in step with a connection service. The constructor fills the
 * list from the service's current platforms and then subscribes to its change event, and every
 * later update also goes through FillConnectedPlatforms, which rebuilds the list under a lock on
 * the list itself. Platforms already known by Id keep their object, new ones get a display name
 * from the enrollment resolver, and ones no longer reported are marked disconnected and dropped.
 * ConnectedPlatformsListChanged is raised only when that rebuild reports a change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Ips = Velledex.InPlant.Services.IPS;


namespace Velledex.Dragon.FileTransferUtility.App.Api.Platforms
{
    /// <summary>
    /// Exposes the platform connectivity model
    /// </summary>
    internal sealed class PlatformsModel : IPlatformsModel
    {
        public event EventHandler ConnectedPlatformsListChanged;

        public IEnumerable<IPlatformModel> PlatformModels {
            get
            {
                lock (_platformModels)
                {
                    // Returns a copy taken under the same lock the rebuild uses, so callers can
                    // enumerate it while the list is being replaced.
                    return _platformModels.ToArray();
                }
            }
        }

        internal PlatformsModel(Ips.ConnectionService.Interface.IConnectionService connectionService, Ips.EnrollmentService.Interface.IEnrollmentResolver enrollmentResolver, ILog log)
        {
            if (connectionService == null)
                throw new ArgumentNullException("connectionService");

            if (enrollmentResolver == null)
                throw new ArgumentNullException("enrollmentResolver");
            
            if (log == null)
                throw new ArgumentNullException("log");

            _platformModels = new List<Platform>();
            _connectionService = connectionService;
            _enrollmentResolver = enrollmentResolver;
            _log = log;
            // The first fill runs before the subscription below and raises no event, since nothing
            // can have subscribed to this object yet.
            FillConnectedPlatforms(_connectionService.GetConnectedPlatformsAsync());
            _connectionService.CsConnectedPlatformsListChanged += ConnectionServiceCsConnectedPlatformsListChanged;
        }

        private bool FillConnectedPlatforms(IEnumerable<Ips.ConnectionService.Common.PlatformInformation> connectedPlatforms)
        {
            bool result = false;
            lock (_platformModels)
            {
                // Snapshot of the previous list; whatever is still in it after the loop was not
                // reported again. Example: previous [A, B] and reported [B, C] leave [B, C] in the
                // list and A in the snapshot, where it is marked disconnected.
                var platformsToUpdate = _platformModels.ToList();
                _platformModels.Clear();
                foreach (var PlatformInformation in connectedPlatforms)
                {
                    // Ids are matched with an ordinal, case-sensitive comparison, so "abc" and
                    // "ABC" count as different platforms.
                    var platformToUpdate = platformsToUpdate.FirstOrDefault(p => string.CompareOrdinal(PlatformInformation.PlatformIdentifier.Id, p.Id) == 0);
                    if (platformToUpdate != null)
                    {
                        _platformModels.Add(platformToUpdate);
                        platformsToUpdate.Remove(platformToUpdate);
                    }
                    else
                    {
                        //Adding new platform due to no platform with the same Id
                        // Get  platformFriendlyName
                        const string platformFriendlyNameEntryInfoKey = "PLATFORM_FRIENDLY_NAME";
                        const string platformFriendlyNameEntryKey = "PLATFORM_ID";

                        var platformFriendlyNames = _enrollmentResolver.Resolve(platformFriendlyNameEntryKey, PlatformInformation.PlatformIdentifier.Id, platformFriendlyNameEntryInfoKey);
                        // More than one name for one Id is treated as bad enrollment data; the
                        // throw leaves the lock with the list holding only the platforms processed
                        // before it.
                        if (platformFriendlyNames.Count > 1)
                        {
                            var message = string.Format("PlatformsModel. There are more then one platform.PlatformFriendlyName with same PlatformId(in Data)={0} in the Enrollment storage", PlatformInformation.PlatformIdentifier.Id);
                            _log.Error(message);
                            throw new InvalidDataException(message);
                        }
                        // With no enrollment entry the Id itself is used as the display name.
                        var platformName = PlatformInformation.PlatformIdentifier.Id;
                        if (platformFriendlyNames.Count == 1)
                        {
                            platformName = platformFriendlyNames[0];
                        }
                        result = true;
                        platformToUpdate = new Platform(PlatformInformation.PlatformIdentifier.Id, platformName);
                            _platformModels.Add(platformToUpdate);
                    }
                    // Applies to reused and new platforms alike, e.g. types X and Y become "X,Y";
                    // a change only here does not set result, so no event is raised for it.
                    platformToUpdate.ConnectionType = string.Join(",", PlatformInformation.ConnectionTypes);
                }
                if (platformsToUpdate.Any())
                {
                    result = true;
                    //Set platforms disconnnected
                    platformsToUpdate.ForEach(p => { p.IsConnected = false; });
                }
            }

            return result;
        }

        private void ConnectionServiceCsConnectedPlatformsListChanged(object sender, IEnumerable<Ips.ConnectionService.Common.PlatformInformation> e)
        {
            // Listeners are called synchronously on the thread that raised the service's event,
            // after the lock has been released.
            if (FillConnectedPlatforms(e))
            {
                if (ConnectedPlatformsListChanged != null)
                    ConnectedPlatformsListChanged(this, EventArgs.Empty);
            }
        }

        private readonly Ips.ConnectionService.Interface.IConnectionService _connectionService;
        private readonly Ips.EnrollmentService.Interface.IEnrollmentResolver _enrollmentResolver;
        private readonly ILog _log;
        private readonly List<Platform> _platformModels;
    }
}
