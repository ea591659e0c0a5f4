using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// One entry of a platform's change history (activation, installed contents ...).
    /// </summary>
    [Serializable]
    public class ChangeLog
    {
        public string PlatformId { get; set; }
        public PlatformType PlatformType { get; set; }
        public DateTime LogDateTime { get; set; }
        public string ChangeDescription { get; set; }
    }
}
