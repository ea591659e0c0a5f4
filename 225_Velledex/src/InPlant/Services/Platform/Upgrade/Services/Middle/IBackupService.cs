namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// Interface for backup process, including backup the binary (and maybe database), retore
    /// back, and delete backup files.
    /// </summary>
    public interface IBackupService
    {
        /// <summary>
        /// Backup the existing content (bin and maybe database).
        /// </summary>
        void Backup(string contentId);

        /// <summary>
        /// Restore the content from the backup.
        /// </summary>
        void Restore(string contentId);

        /// <summary>
        /// Delete the backup content.
        /// </summary>
        void RemoveBackup(string contentId);
    }
}
