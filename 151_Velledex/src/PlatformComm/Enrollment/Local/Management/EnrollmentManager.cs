/*
 * Keeps local enrollment records in step with connected platforms and, on WinCE, keeps the system
 * clock and time zone in step with them. When the connected platform list changes, each platform
 * that newly gained a connection gets an asynchronous enrollment data request. Responses are
 * merged into storage record by record, and the newest timestamp wins. On WinCE, a time sync runs
 * on a thread pool thread when a platform becomes newly reachable over Rndis or Cdc, or when the
 * enrollment server is reachable over Ethernet. Each sync sends a request and blocks on its
 * result, and syncs are throttled to one per hour through a static timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Enrollment.Local.Storage;
using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.Requests;
using Platform = Velledex.PlatformComm.Interfaces.Enrollment.Platform;

namespace Velledex.PlatformComm.Enrollment.Local.Management
{
  public class EnrollmentManager : IDisposable
  {
    #region Fields

    private readonly object _syncRoot = new object();

    private readonly IEnrollmentInfoProvider _enrollmentServerProvider;
    private readonly ITimeServerProvider _timeServerProvider;
    private readonly ILog _log;
    private readonly EnrollmentRequestSender _enrollmentRequestSender;
    private readonly IConnectedPlatforms _connectedPlatforms;
    private readonly IEnrollmentStorage _enrollmentStorage;
    /// <summary>
    /// Snapshot of the platform list from the previous change event; it starts empty, so the first
    /// event treats every platform with a connection as new.
    /// </summary>
    private Platform[] _connected = new Platform[0];

    /// <summary>
    /// Static, so all instances share one throttle and each constructor resets it; it is read and
    /// written under _syncDateTime.
    /// </summary>
    private static DateTime _lastDateTimeSync;
    private readonly object _syncDateTime = new object();

    #endregion

    #region Public Interface

    /// <summary>
    /// Initializes a new instance of the <see cref="EnrollmentManager"/> class.
    /// </summary>
    /// <param name="enrollmentRequestSender">The enrollment request sender.</param>
    /// <param name="connectedPlatforms">The connected platforms.</param>
    /// <param name="enrollmentStorage">The enrollment storage.</param>
    /// <exception cref="System.ArgumentNullException">
    /// enrollmentRequestSender
    /// or
    /// connectedPlatforms
    /// or
    /// enrollmentStorage
    /// </exception>
    public EnrollmentManager(EnrollmentRequestSender enrollmentRequestSender,
            IConnectedPlatforms connectedPlatforms, IEnrollmentStorage enrollmentStorage)
    {
      if (enrollmentRequestSender == null)
      {
        throw new ArgumentNullException("enrollmentRequestSender");
      }
      if (connectedPlatforms == null)
      {
        throw new ArgumentNullException("connectedPlatforms");
      }
      if (enrollmentStorage == null)
      {
        throw new ArgumentNullException("enrollmentStorage");
      }

      _log = LogManager.Logger;
      _enrollmentRequestSender = enrollmentRequestSender;
      _connectedPlatforms = connectedPlatforms;
      _enrollmentStorage = enrollmentStorage;

      //Setting a last datetime when synchronization was performed. Used for WinCE to control frequency of calls into the trex and prevent a timeout 
      _lastDateTimeSync = DateTime.Now;
      // Backdating by one hour makes the first TryToUpdateDateTime call see TotalHours of at least
      // 1, so it goes ahead instead of being throttled.
      _lastDateTimeSync = _lastDateTimeSync.AddHours(-1);

      _connectedPlatforms.ConnectedPlatformsListChanged += ConnectedPlatformsOnConnectedPlatformsListChanged;
      // Processes platforms already connected at construction; the handler does not use sender or
      // args, so nulls are passed.
      ConnectedPlatformsOnConnectedPlatformsListChanged(null, null);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EnrollmentManager"/> class. This constructor is used on WinCE.
    /// </summary>
    /// <param name="enrollmentRequestSender">The enrollment request sender.</param>
    /// <param name="connectedPlatforms">The connected platforms.</param>
    /// <param name="enrollmentStorage">The enrollment storage.</param>
    /// <param name="enrollmentServerProvider">The enrollment server provider.</param>
    /// <param name="networkState">State of the network.</param>
    /// <param name="timeServerProvider">The instance of the time server provider.</param>
    /// <exception cref="System.ArgumentNullException">enrollmentRequestSender
    /// or
    /// connectedPlatforms
    /// or
    /// enrollmentStorage
    /// or
    /// enrollmentServerProvider
    /// or
    /// networkState
    /// or
    /// timeServerProvider</exception>
    public EnrollmentManager(EnrollmentRequestSender enrollmentRequestSender,
            IConnectedPlatforms connectedPlatforms, IEnrollmentStorage enrollmentStorage,
            IEnrollmentInfoProvider enrollmentServerProvider,
            INetworkState networkState,
            ITimeServerProvider timeServerProvider)
      : this(enrollmentRequestSender, connectedPlatforms, enrollmentStorage)
    {
      if (enrollmentServerProvider == null)
      {
        throw new ArgumentNullException("enrollmentServerProvider");
      }

      if (networkState == null)
      {
        throw new ArgumentNullException("networkState");
      }

      if (timeServerProvider == null)
      {
        throw new ArgumentNullException("timeServerProvider");
      }

      // The chained constructor has already subscribed to list changes and run the handler once by
      // the time this check is reached.
      if (Environment.OSVersion.Platform != PlatformID.WinCE)
      {
        throw new InvalidOperationException("This constructor only for WinCE platform");
      }

      _enrollmentServerProvider = enrollmentServerProvider;
      _timeServerProvider = timeServerProvider;

      networkState.Changed += NetworkStateChanged;

      lock (_syncRoot)
      {
        // All is true when no connected platform offers Rndis or Cdc, including when none is
        // connected, so the clock is synced over Ethernet; otherwise the USB path already queued a
        // sync when the chained constructor ran the handler.
        if (_connected.All(c => c.AvailableConnectionTypes.All(ac => (ac & ConnectionType.Rndis) == 0 && (ac & ConnectionType.Cdc) == 0)))
        {
          SyncDateTimeUsingEthernet();
        }
      }
    }

    #endregion

    private void NetworkStateChanged(object sender, NetworkStateChangedEventArgs e)
    {
      // Each switch to online queues another Ethernet sync; the one-hour throttle in
      // TryToUpdateDateTime keeps repeats from sending requests.
      if (e.IsOnline)
      {
        SyncDateTimeUsingEthernet();
      }
    }

    public IAsyncOperation BeginSyncWithEnrollmentData(string platformId, bool allData)
    {
      // Completion runs EnrollmentDataRequestCallback, which ends the request and merges the
      // returned records into storage.
      return _enrollmentRequestSender.BeginEnrollmentDataRequest(new PlatformId(platformId), EnrollmentDataRequestCallback, allData, null, 20 * 1000);
    }

    private void ConnectedPlatformsOnConnectedPlatformsListChanged(object sender, EventArgs e)
    {
      // ToArray takes one snapshot, so the loop and the later assignment to _connected see the
      // same list.
      var connectedPlatforms = _connectedPlatforms.GetConnectedPlatforms().ToArray();

      var platformsToSyncEnrollmentData = new List<Platform>();
      lock (_syncRoot)
      {
        // check for connected platforms
        foreach (var connectedPlatform in connectedPlatforms)
        {
          var availableConnections = connectedPlatform.AvailableConnectionTypes;
          // Platforms with no connection type are skipped and never requested.
          if (!availableConnections.Any())
          {
            continue;
          }

          // A platform counts as new unless the previous snapshot holds the same Id with at least
          // one connection type; for example, a platform listed before with no types and now with
          // one is requested again.
          var alreadyConnected = false;
          foreach (var platform in _connected)
          {
            var isEqualId = connectedPlatform.Id.Id == platform.Id.Id;
            var isConnected = platform.AvailableConnectionTypes.Any();

            if (isEqualId && isConnected)
            {
              alreadyConnected = true;
              break;
            }
          }

          if (!alreadyConnected)
          {
            platformsToSyncEnrollmentData.Add(connectedPlatform);
          }
        }

        if (Environment.OSVersion.Platform == PlatformID.WinCE)
        {
          var usbConnection = SyncDateTimeUsingUsb(_connected, connectedPlatforms);
          // The USB platform gets no list-triggered request here; List.Remove of a null or absent
          // entry just returns false.
          platformsToSyncEnrollmentData.Remove(usbConnection);
        }

        // Replaced inside the lock, so the comparison above and the new snapshot stay consistent
        // across concurrent change events.
        _connected = connectedPlatforms;
      }

      // Requests start outside the lock; each uses the shared callback and a 20 * 1000 timeout.
      foreach (var platform in platformsToSyncEnrollmentData)
      {
        _enrollmentRequestSender.BeginEnrollmentDataRequest(platform.Id, EnrollmentDataRequestCallback, false, null, 20 * 1000);
      }
    }

    private Platform SyncDateTimeUsingUsb(Platform[] previousConnected, Platform[] newConnected)
    {
      var usbConnection = newConnected.FirstOrDefault(c => c.AvailableConnectionTypes.Any(ac => (ac & ConnectionType.Rndis) != 0 || (ac & ConnectionType.Cdc) != 0));
      if (usbConnection != null)
      {
        var usbPlatform = previousConnected.FirstOrDefault(c => c.Id.Id.Cmp(usbConnection.Id.Id));
        // A sync is queued only when the platform is new or previously had no Rndis or Cdc flag,
        // so repeated list events for the same USB link do not resend.
        if (usbPlatform == null || usbPlatform.AvailableConnectionTypes.All(ac => (ac & ConnectionType.Rndis) == 0 && (ac & ConnectionType.Cdc) == 0))
        {
          _log.Info("EnrollmentManager. Try to sync the date time with '{0}' using USB", new object[] { usbConnection.Id});
          // Queued on the thread pool because TryToUpdateDateTime blocks until the response
          // arrives or the timeout passes.
          ThreadPool.QueueUserWorkItem((s) =>
          {
            TryToUpdateDateTime(usbConnection.Id);
          });
        }
      }

      return usbConnection;
    }

    private void SyncDateTimeUsingEthernet()
    {
      ThreadPool.QueueUserWorkItem((s) =>
      {
        var enrollmentServer = _enrollmentServerProvider.Get();

        if (enrollmentServer != null)
        {
          _log.Info("EnrollmentManager. Try to sync Trex date/time with '{0}' using Ethernet", new object[] { enrollmentServer.PlatformId.Id });
          // Uses a 50 * 1000 timeout instead of the 20 * 1000 default.
          TryToUpdateDateTime(enrollmentServer.PlatformId, 50 * 1000);
        }
      });
    }

    private bool TryToUpdateDateTime(PlatformId platformId, Int32 timeout = 20 * 1000)
    {
      // The lock serializes syncs, so a second caller waits, then sees the updated timestamp and
      // returns early.
      lock (_syncDateTime)
      {
        //preventing of calling synchronization procedure too frequently
        var hoursSinceLastTimeSync = DateTime.Now - _lastDateTimeSync;

        _log.Trace("TryUpdateDateTime hours since last time sync. {0} lastTimeSync day: {1} time: {2}",
          hoursSinceLastTimeSync.TotalHours, _lastDateTimeSync.Day,
          _lastDateTimeSync.TimeOfDay);

        // Example: a last sync at 10:00 and a call at 10:40 give 0.67 hours, so the method returns
        // true without a request; a call at 11:05 proceeds.
        if (hoursSinceLastTimeSync.TotalHours < 1)
        {
          return true;
        }

        _log.Trace("TryUpdateDateTime begin to {0}", platformId);

        // No callback is given because the request is ended synchronously just below, which blocks
        // this thread.
        var operation = _enrollmentRequestSender.BeginEnrollmentDataRequest(platformId, null, false, true, timeout);

        try
        {
          // Only TimeoutException is handled; an unsuccessful response status still reaches the
          // timestamp update and counts as a sync for throttling.
          EndEnrollmentDataRequest(operation);
          _log.Trace("TryUpdateDateTime completed from {0}", platformId);
        }
        catch (TimeoutException)
        {
          _log.Info("EnrollmentManager Timeout. Unable to synchronize date/time from: {0}", new object[] { platformId });
          // The timestamp is left unchanged on timeout, so the next trigger retries at once.
          return false;
        }

        //Storing last synchronization date time
        _lastDateTimeSync = DateTime.Now;
      }

      return true;
    }

    private void EnrollmentDataRequestCallback(IAsyncOperation ar)
    {
      try
      {
        // Only timeouts are logged here; other exceptions from EndRequest leave this callback.
        EndEnrollmentDataRequest(ar);
      }
      catch (TimeoutException)
      {
        _log.Info("EnrollmentManager. Enrollment Data Response has been received with TimeoutException result.");
      }
    }

    private void EndEnrollmentDataRequest(IAsyncOperation ar)
    {
      var requestResult = _enrollmentRequestSender.EndRequest(ar);

      _log.Info("EnrollmentManager. Enrollment Data Response has been received with {0} result. Specifier: {1}", requestResult.Status.IsSuccessful, requestResult.Id);

      if (requestResult.Status.IsSuccessful)
      {
        // A bool in AsyncState decides when present; otherwise time is synced for every platform
        // type except MeshConnect100Data, so a null state with that type gives false.
        var requiredTimeSync = ar.AsyncState as bool? ?? requestResult.PlatformType != PlatformType.MeshConnect100Data;
        HandleEnrollmentResult(requestResult, requiredTimeSync);
      }
    }

    private void HandleEnrollmentResult(RequestResult<EnrollmentRequestData> requestResult, bool requiredTimeSync)
    {
      // Locking the storage object serializes merges from concurrent responses.
      lock (_enrollmentStorage)
      {
        if (requiredTimeSync)
        {
          try
          {
            // A Win32Exception from setting the time or zone is logged and does not stop the
            // record merge below.
            HandleEnrollmentServerTime(requestResult.TopicResultData.Data.CreationTime, requestResult.TopicResultData.Data.TimeZone);
          }
          catch (System.ComponentModel.Win32Exception ex)
          {
            _log.Warn("EnrollmentManager. Unable to update the system date/time: " + ex.Message);
          }
        }

        var serialized = requestResult.TopicResultData.Data.EnrollmentRecords;

        var persisted = _enrollmentStorage.GetEnrollmentRecords();

        foreach (var record in serialized)
        {
          var update = true;
          // Only the first persisted record with the same platform Id is compared; an incoming
          // record is stored when it has no match or a strictly newer TimeStamp, so a persisted 5
          // against an incoming 5 is skipped and an incoming 6 is stored.
          foreach (var enrollmentRecord in persisted)
          {
            if(record.PlatformId.Id == enrollmentRecord.PlatformId.Id)
            {
              if (record.TimeStamp > enrollmentRecord.TimeStamp)
              {
                break;
              }
              else
              {
                update = false;
                break;
              }
            }
          }
          if(update)
            _enrollmentStorage.SetEnrollmentRecord(record); 
        }
      }
    }

    #region Finalization

    public void Dispose()
    {
    }

    #endregion

    private void HandleEnrollmentServerTime(DateTime time, string timeZone)
    {
      // Off WinCE, the server time is ignored without logging.
      if (Environment.OSVersion.Platform != PlatformID.WinCE)
      {
        return;
      }

      // A missing zone skips both the time update and the zone update.
      if (string.IsNullOrEmpty(timeZone))
      {
        _log.Warn("EnrollmentManager. Unable to update a time zone - it's NULL");
        return;
      }

      _log.Info("EnrollmentManager. System time synchronization {0}", time);
      if(!SystemTimeProvider.SetSystemTime(time))
      {
        // Caught and logged by HandleEnrollmentResult; the time zone is then not attempted.
        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error(), "Failed to set the local time");
      }

      _log.Info("EnrollmentManager. System time zone synchronization '{0}'", timeZone);
      if (!SystemTimeProvider.SetTimeZoneInformation(timeZone))
      {
        // By this point the clock has already been changed; only the zone update failed.
        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error(), "Failed to set the time zone");
      }
    }
  }
}
