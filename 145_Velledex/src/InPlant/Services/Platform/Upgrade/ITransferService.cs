namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Frames files to transfer them to the target platform and
    /// sends them to the destination folder.
    /// </summary>
    public interface ITransferService
    {
        /// <summary>
        /// Moves a text file to the destination folder.
        /// </summary>
        /// <param name="targetPlatformId">The target platform identifier.</param>
        /// <param name="fileText">The text file contents.</param>
        /// <param name="destinationFolder">The folder to transfer the file to.</param>
        /// <returns>The resulting file path.</returns>
        string TransferFile(string targetPlatformId, string fileText, string destinationFolder);

        /// <summary>
        /// Moves a text file to the destination folder.
        /// </summary>
        /// <param name="targetPlatformId">The target platform identifier.</param>
        /// <param name="fileText">The text file contents.</param>
        /// <param name="destinationFolder">The folder to transfer the file to.</param>
        /// <param name="sourcePlatformId">The source platform identifier.</param>
        /// <returns>The resulting file path.</returns>
        string TransferFile(string targetPlatformId, string fileText, string destinationFolder, string sourcePlatformId);
    }
}
