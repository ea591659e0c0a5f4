namespace Velledex.Dragon.Security
{
    /// <summary>
    /// A contract of a NFC tag provider.
    /// </summary>
    public interface INfcTagProvider
    {
        /// <summary>
        /// Gets NFC tag ID.
        /// </summary>
        /// <param name="tagUID">The tag UID.</param>
        /// <param name="timeout">Timeout value in milliseconds.</param>
        /// <returns>A <see cref="NfcCommunicationStatus"/> value representing the status of NFC communication.</returns>
        NfcCommunicationStatus GetNfcTagId(out byte[] tagUID, int timeout);
    }
}
