using System;
using System.Collections.Generic;
using Velledex.InPlant.Application.Fred.Common.Interfaces;

namespace UpgradeStudio.Managers
{
    /// <summary>
    /// Tells when platforms connect, disconnect, are added, removed or the list is rebuilt.
    /// </summary>
    public interface IPlatformCollectionChangedNotifier
    {
        event Action<IList<IPlatform>, IList<IPlatform>> ConnectedPlatformsListChanged;
        event Action<List<IPlatform>> PlatformsListRefreshed;
        event Action<List<string>> AfterPlatformsRemoved;
        event Action<IPlatform, bool> AfterPlatformAdded;
    }
}
