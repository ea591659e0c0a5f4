namespace UpgradeStudio.Model
{
    /// <summary>
    /// Outcome of the PC component update check: nothing to update, updates to download, or an
    /// update that was started and not finished (its downloaded contents still to install).
    /// </summary>
    public enum UpdateStatus
    {
        UpdatesUnavailable,
        UpdatesAvailable,
        UpdatingStarted
    }
}
