using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace EvreRex
{
    /// <summary>
    /// AES/CBC helper that encrypts the trial date under a key built from the system volume serial
    /// number.
    /// </summary>
    class RijndaelSimple
    {
        [DllImport("kernel32.dll")]
        private static extern long GetVolumeInformation(
                        string PathName,
                        System.Text.StringBuilder VolumeNameBuffer,
                        UInt32 VolumeNameSize,
                        ref UInt32 VolumeSerialNumber,
                        ref UInt32 MaximumComponentLength,
                        ref UInt32 FileSystemFlags,
                        System.Text.StringBuilder FileSystemNameBuffer,
                        UInt32 FileSystemNameSize);

        public static string Encrypt(
            string plainText,
            string passPhrase,
            string saltValue,
            string hashAlgorithm,
            int passwordIterations,
            string initVector,
            int keySize)
        {
            // Convert strings into byte arrays.
            // Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8
            // encoding.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            // The plaintext is UTF-8, and Decrypt decodes it the same way. The other inputs are
            // ASCII, so each character becomes one key or IV byte.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // The passphrase bytes are used directly as the AES key, so their count must be a
            // valid key size: 16, 24 or 32 bytes. Any other length throws when the encryptor is
            // created.
            byte[] passPhraseBytes = Encoding.ASCII.GetBytes(passPhrase);

            // Create uninitialized Rijndael encryption object.


            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate encryptor from the existing key bytes and initialization 
            // vector. Key size will be defined based on the number of the key 
            // bytes.
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(passPhraseBytes, initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream();

            // Define cryptographic stream (always use Write mode for encryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            // Start encrypting.
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

            // Finish encrypting.
            cryptoStream.FlushFinalBlock();

            // Convert our encrypted data from a memory stream into a byte array.
            byte[] cipherTextBytes = memoryStream.ToArray();

            // Close both streams.
            memoryStream.Close();
            // The memory stream is already copied out with ToArray before the streams close, so
            // the closing order does not lose data.
            cryptoStream.Close();

            // Convert encrypted data into a base64-encoded string.
            string cipherText = Convert.ToBase64String(cipherTextBytes);

            // Return encrypted string.
            return cipherText;
        }

        public static string Decrypt(
            string cipherText,
            string passPhrase,
            string saltValue,
            string hashAlgorithm,
            int passwordIterations,
            string initVector,
            int keySize)
        {
            // Convert strings defining encryption key characteristics into byte
            // arrays. Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8
            // encoding.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            // Convert our ciphertext into a byte array.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            // This must produce exactly the same bytes as in Encrypt, or decryption fails or
            // yields other text.
            byte[] passPhraseBytes = Encoding.ASCII.GetBytes(passPhrase);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate decryptor from the existing key bytes and initialization 
            // vector. Key size will be defined based on the number of the key 
            // bytes.
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(passPhraseBytes, initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream (always use Read mode for encryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

            // Since at this point we don't know what the size of decrypted data
            // will be, allocate the buffer long enough to hold ciphertext;
            // plaintext is never longer than ciphertext.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            // Start decrypting.
            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            // Only the bytes from a single Read are decoded. decryptedByteCount limits the string
            // to those bytes, leaving out the unused end of the buffer.
            memoryStream.Close();

            cryptoStream.Close();

            // Convert decrypted data into a string. 
            // Let us assume that the original plaintext string was UTF8-encoded.
            string plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);

            // Return decrypted string.
            return plainText;
        }

        /// <summary>
        /// Returns the volume serial of the drive as a decimal string. If the call fails, serNum
        /// stays 0 and "0" is returned.
        /// </summary>
        internal static string GetVolumeSerial(string strDriveLetter)
        {
            UInt32 serNum = 0;
            UInt32 maxCompLen = 0;
            StringBuilder VolLabel = new StringBuilder(256); // Label
            UInt32 VolFlags = 0;

            StringBuilder FSName = new StringBuilder(256); // File System Name

            // For example, "C" becomes "C:\" here, the root path form the API expects.
            strDriveLetter += ":\\";

            long Ret = GetVolumeInformation(strDriveLetter, VolLabel, (UInt32)VolLabel.Capacity, ref serNum, ref maxCompLen, ref VolFlags, FSName, (UInt32)FSName.Capacity);

            return Convert.ToString(serNum);
        }

        /// <summary>
        /// The date is encrypted in its short-date text for the current culture. RijndaelDecrypt
        /// parses it back with the same culture.
        /// </summary>
        internal static string RijndaelEncrypt(DateTime aDate)
        {
            // This is our secret plaintext value we want to encrypt.
            string OriginalText = aDate.ToShortDateString();

            // The key comes from the volume serial, so a stored value only decrypts on the same
            // volume.
            string passPhrase = GetVolumeSerial("C");              // can be any string
            string saltValue = "s@1tValue";        // can be any string
            string hashAlgorithm = "SHA1";             // can be "MD5"
            int passwordIterations = 2;                // can be any number
            string initVector = "@1B2c3D4e5F6g7H8"; // must be 16 bytes
            int keySize = 256;                // can be 192 or 128

            string CipherText = Encrypt(OriginalText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
            return CipherText;
        }

        /// <summary>
        /// Must use the same parameters as RijndaelEncrypt, or the stored value no longer decrypts.
        /// </summary>
        internal static DateTime RijndaelDecrypt(string cipherText)
        {
            string passPhrase = GetVolumeSerial("C");        // can be any string
            string saltValue = "s@1tValue";        // can be any string
            string hashAlgorithm = "SHA1";             // can be "MD5"
            int passwordIterations = 2;                // can be any number
            string initVector = "@1B2c3D4e5F6g7H8"; // must be 16 bytes
            int keySize = 256;                // can be 192 or 128

            string reformatedDate = Decrypt(cipherText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);

            // Convert.ToDateTime uses the current culture. A value written under a different date
            // format can fail here or be read as another date.
            return Convert.ToDateTime(reformatedDate);
        }
    }
}
