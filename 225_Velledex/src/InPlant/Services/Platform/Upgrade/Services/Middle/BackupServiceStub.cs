namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// Stub implementation of IBackupService. Do nothing.
    /// </summary>
    public class BackupServiceStub : IBackupService
    {
        /// <summary>
        /// Returns without backing up, so a later Restore has nothing to bring back.
        /// </summary>
        public void Backup(string contentId)
        { }

        /// <summary>
        /// Leaves content unchanged; a failed upgrade is not rolled back.
        /// </summary>
        public void Restore(string contentId)
        { }

        public void RemoveBackup(string contentId)
        { }
    }
}
