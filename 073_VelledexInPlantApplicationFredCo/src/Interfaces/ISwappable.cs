using System.Collections.Generic;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces
{
    /// <summary>
    /// A swappable module fitted to a platform, with the firmware it carries.
    /// </summary>
    public interface ISwappable
    {
        string SerialNumber { get; set; }
        string ModuleType { get; set; }
        string ModelName { get; set; }
        string ModelRevision { get; set; }
        List<IContent> Applications { get; set; }
    }
}
