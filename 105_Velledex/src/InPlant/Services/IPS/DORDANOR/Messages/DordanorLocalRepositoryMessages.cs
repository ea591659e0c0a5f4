namespace Velledex.InPlant.Services.IPS.DORDANOR.Messages
{
    /// <summary>
    /// Codes in this class are plain strings; 20370 to 20373 are also used by DordanorResponseMessages
    /// for encryption, salt and retry failures, so a code alone does not identify the message.
    /// </summary>
    public class DordanorLocalRepositoryMessages
    {
        #region Code Constants

        public const string NullOrEmptyLocalRepoConfig = "20370";
        public const string LocalDirectoryDoesNotExist = "20371";
        public const string NullOrEmptyPlatformId = "20372";
        public const string FailedToCreateFolder = "20373";
        public const string FailedToReadFile = "20374";
        public const string FailedToCreateFile = "20375";
        public const string FailedToDeleteFile = "20376";
        public const string DiscDriveNotReady = "20377";

        #endregion
    }
}
