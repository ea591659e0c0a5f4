/*
 * Shows or hides one icon through the user interaction service, depending on whether any connected
 * platform offers the watched connection type. It re-checks whenever the connected platform list
 * changes, and once at construction.
 */
using System;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Interfaces.Enrollment;

namespace Velledex.PlatformComm.Enrollment.Local.Management
{
  public class ConnectionWatcher
  {
    #region Private Fields

    private readonly IConnectedPlatforms _connectedPlatforms;
    private readonly IUserInteraction _userInteraction;
    private readonly ConnectionType _watchedConnectionType;
    private readonly int _iconIndex;
    private readonly object _syncRoot = new object();
    /// <summary>
    /// Holds the last shown state, so ShowIcon and HideIcon are called only when the result flips,
    /// not on every list event.
    /// </summary>
    private bool _iconIsDisplayed;
    #endregion

    #region Public Interface

    public ConnectionWatcher(IConnectedPlatforms connectedPlatforms, IUserInteraction userInteraction, ConnectionType watchedConnectionType, int iconIndex)
    {
      if (connectedPlatforms == null)
      {
        throw new ArgumentNullException("connectedPlatforms");
      }

      if (userInteraction == null)
      {
        throw new ArgumentNullException("userInteraction");
      }

      _connectedPlatforms = connectedPlatforms;
      _userInteraction = userInteraction;
      _watchedConnectionType = watchedConnectionType;
      _iconIndex = iconIndex;
      _iconIsDisplayed = false;

      _connectedPlatforms.ConnectedPlatformsListChanged += ConnectedPlatformsConnectedPlatformsListChanged;
      // Runs the check once right away, so the icon matches platforms that were already connected
      // before any change event arrives.
      ConnectedPlatformsConnectedPlatformsListChanged(this, EventArgs.Empty);

    }

    #endregion

    #region Private Methods

    private void ConnectedPlatformsConnectedPlatformsListChanged(Object sender, EventArgs e)
    {
      // The platform query runs outside the lock; only the compare-and-update of the displayed
      // state is serialized.
      var searched = _connectedPlatforms.GetConnectedPlatforms().Any(p => p.AvailableConnectionTypes.Contains(_watchedConnectionType));
      lock (_syncRoot)
      {
        if (searched)
        {
          if (!_iconIsDisplayed)
          {
            _userInteraction.ShowIcon(_iconIndex);
          }
        }
        else
        {
          if (_iconIsDisplayed)
          {
            _userInteraction.HideIcon(_iconIndex);
          }
        }
        _iconIsDisplayed = searched;
      }
    }
    #endregion
  }
}
