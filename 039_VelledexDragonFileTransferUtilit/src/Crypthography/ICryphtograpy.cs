using System.Threading.Tasks;

namespace Velledex.InPlant.Common.Crypthography.Interfaces
{
    /// <summary>
    /// Encrypts and decrypts text with a key; the FTU profiles are stored this way.
    /// </summary>
    public interface ICryphtograpy
    {
        /// <summary>
        /// Encrypts the text with the key and a new random salt; the result is Base64 text that
        /// holds the salt.
        /// </summary>
        Task<string> EncryptStringWithSalt(string plainText, string key);

        /// <summary>
        /// Decrypts text made by EncryptStringWithSalt with the same key.
        /// </summary>
        Task<string> DecryptStringWithSalt(string cipherText, string key);
    }
}
