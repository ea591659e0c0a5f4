namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The pages of the main window.
    /// </summary>
    public enum ViewType
    {
        Landing,
        LandingPage = Landing,
        DeviceManager,
        AddContent,
        FileTransfer,
        Activate,
        Update,
        Security
    }
}
