using Velledex.InPlant.Application.Fred.DataAccessServices;

namespace UpgradeStudio.Model
{
    /// <summary>
    /// A TREX unit as a unit list entry shows it.
    /// </summary>
    public class TrexProduct : DragonProduct
    {
    }
}
