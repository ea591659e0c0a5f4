namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The unit list filter: all units, units still to activate, activated units.
    /// </summary>
    public enum UpdateTrexCategory
    {
        ALL,
        AVAILABLE_UPDATES_VIEW,
        ACTIVATED_VIEW
    }
}
