using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// A content of the upgrade utility itself.
    /// </summary>
    [Serializable]
    public class UpgradeUtilityContent : Content
    {
    }
}
