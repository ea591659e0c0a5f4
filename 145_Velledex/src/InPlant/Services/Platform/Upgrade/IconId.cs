namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Ids of the shell icons the upgrade request receiver shows while it installs or uninstalls;
    /// the runtime registers every icon under id 0.
    /// </summary>
    public static class IconId
    {
        public const int RestartRequired = 0;
    }
}
