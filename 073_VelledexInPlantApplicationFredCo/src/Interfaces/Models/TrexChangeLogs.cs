using System;
using System.Collections.Generic;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// The change history of every platform, kept in the user settings (PlatformChangeLogs).
    /// </summary>
    [Serializable]
    public class TrexChangeLogs
    {
        public List<ChangeLog> ChangeLogs { get; set; }
    }
}
