namespace ConfigurationManagementApp.Interfaces
{
    /// <summary>
    /// Encryption of the configuration files kept in the PC store.
    /// </summary>
    public interface IConfigEncryption
    {
        /// <summary>
        /// Replaces the plain file with its encrypted content.
        /// </summary>
        /// <param name="sInputFilename">Path of the file.</param>
        void EncryptFile(string sInputFilename);

        /// <summary>
        /// Replaces the encrypted file with its plain content.
        /// </summary>
        /// <param name="sInputFilename">Path of the file.</param>
        void DecryptFile(string sInputFilename);

        /// <summary>
        /// Returns the plain content of an encrypted file, leaving the file as it is.
        /// </summary>
        /// <param name="sInputFilename">Path of the file.</param>
        /// <returns>The plain content, or an empty string.</returns>
        string GetFileOriginalContent(string sInputFilename);
    }
}
