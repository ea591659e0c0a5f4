#region Using directives

using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

#endregion

namespace EvreRex
{
    /// <summary>
    /// Simple Rijndael encryption helpers.
    /// </summary>
    internal class RijndaelSimple
    {
        /// <summary>
        /// No state is kept; every member is static, so callers never need an instance.
        /// </summary>
        public RijndaelSimple()
        {
        }


#region Private methods

        /// <summary>
        /// Win32 entry point used only to read a volume serial number; the label, flags and file
        /// system name it also returns are never used.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern long GetVolumeInformation(
         string PathName,
         System.Text.StringBuilder VolumeNameBuffer,
         UInt32 VolumeNameSize,
         ref UInt32 VolumeSerialNumber,
         ref UInt32 MaximumComponentLength,
         ref UInt32 FileSystemFlags,
         System.Text.StringBuilder FileSystemNameBuffer,
         UInt32 FileSystemNameSize);

#endregion // Private methods

#region Public methods

        /// <summary>
        /// Returns Base64 text. Only plainText, passPhrase and initVector shape the result, so
        /// Decrypt must receive the same passPhrase and initVector strings.
        /// </summary>
        public static string Encrypt(string plainText,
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

            // Convert our plaintext into a byte array.
            // Let us assume that plaintext contains UTF8-encoded characters.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // The passphrase bytes are used directly as the key.
            byte[] passPhraseBytes = Encoding.ASCII.GetBytes(passPhrase);

            // Generate an encryptor from the existing key bytes and 
            // initialization vector. Key size will be defined based on the
            // number of the key bytes.
            RijndaelManaged symmetricKey = new RijndaelManaged();
            // RijndaelManaged pads with PKCS7 by default, so the output is rounded up to whole
            // 16-byte blocks: a 10-byte date string becomes 16 cipher bytes, which are 24 Base64
            // characters.
            symmetricKey.Mode = CipherMode.CBC;

            // The key is the raw ASCII bytes of passPhrase, so its length must be one Rijndael
            // accepts (16, 24 or 32 bytes). The IV must be 16 bytes to match the default block
            // size. Any other length makes this call throw.
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(
                                             passPhraseBytes, initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream();

            // Define cryptographic stream (always use Write mode for encryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            // Start encrypting.
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Writes the padded last block; reading memoryStream before this would leave the final
            // block out of the ciphertext.
            cryptoStream.FlushFinalBlock();

            // Finish encrypting.
            byte[] cipherTextBytes = memoryStream.ToArray();

            // Close both streams.
            memoryStream.Close();
            // ToArray has already copied the data, so the order in which the streams are closed
            // does not change the result.
            cryptoStream.Close();

            // Convert binary ciphertext into base64-encoded string.
            string cipherText = Convert.ToBase64String(cipherTextBytes);

            // Return encrypted string.
            return cipherText;
        }

        /// <summary>
        /// Decrypts specified ciphertext using Rijndael symmetric key algorithm.
        /// </summary>
        /// <param name="cipherText">
        /// Base64-formatted ciphertext value.
        /// </param>
        /// <param name="passPhrase">
        /// Passphrase whose ASCII bytes are used directly as the encryption key.
        /// </param>
        /// <param name="saltValue">
        /// Salt value; not used for the key.
        /// </param>
        /// <param name="hashAlgorithm">
        /// Hash algorithm name; not used for the key.
        /// </param>
        /// <param name="passwordIterations">
        /// Number of iterations; not used for the key.
        /// </param>
        /// <param name="initVector">
        /// Initialization vector (or IV). This value is required to encrypt the
        /// first block of plaintext data. For RijndaelManaged class IV must be 
        /// exactly 16 ASCII characters long.
        /// </param>
        /// <param name="keySize">
        /// Size of encryption key in bits; not used, the key size follows the
        /// number of passphrase bytes.
        /// </param>
        /// <returns>
        /// Decrypted string value.
        /// </returns>
        /// <remarks>
        /// Most of the logic in this function is similar to the Encrypt
        /// logic. In order for decryption to work, all parameters of this function
        /// - except for cipherText value - must match the corresponding parameters
        /// of the Encrypt function which was called to generate the
        /// ciphertext.
        /// </remarks>
        public static string Decrypt(string cipherText,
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
            // Convert our ciphertext into a byte array. (use Convert.FromBase64String as base64String encoding is utilized)
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            // The passphrase bytes are used directly as the key.
            byte[] passPhraseBytes = Encoding.ASCII.GetBytes(passPhrase);

            RijndaelManaged symmetricKey = new RijndaelManaged();

            // Generate decryptor from the existing key bytes and initialization 
            // vector. Key size will be defined based on the number of the key 
            // bytes.
            symmetricKey.Mode = CipherMode.CBC;

            // Mode, key and IV must equal those used by Encrypt; otherwise decryption throws or
            // yields unrelated bytes.
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(
                                             passPhraseBytes,
                                             initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream (always use Read mode for decryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

            // Since at this point we don't know what the size of decrypted data
            // will be, allocate the buffer long enough to hold cipherTextBytes.
            // plainTextBytes are always shorter than the cipherTextBytes
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            // Start decrypting.
            int decryptedByteCount =
                cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            // Close both streams.
            memoryStream.Close();
            // Only decryptedByteCount bytes are decoded below, so the unused, zero-filled tail of
            // the oversized buffer never reaches the string.
            cryptoStream.Close();

            // Convert decrypted data into a string. 
            string plainText =
                Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);

            // Return decrypted string.   
            return plainText;
        }

        /// <summary>
        /// Get PC volume serial number
        /// </summary>
        /// <param name="strDriveLetter">Disk Letter</param>
        /// <returns>Return volume serial number</returns>
        internal static string GetVolumeSerial(string strDriveLetter)
        {
            // The result is the decimal form of this 32-bit value, one to ten digits, e.g. serial
            // 0x0001E240 gives "123456".
            UInt32 snum = 0;
            UInt32 maxCompLen = 0;
            StringBuilder VolLabel = new StringBuilder(256);
            UInt32 VolFlags = 0;
            StringBuilder FSName = new StringBuilder(256);
            // Turns a bare letter such as "C" into the root path "C:\" that the API expects.
            strDriveLetter += @":\";
            // Passing each buffer's own capacity as its size keeps the API from writing past the
            // buffer.
            long Ret = GetVolumeInformation(strDriveLetter, VolLabel, (uint)VolLabel.Capacity, ref snum, ref maxCompLen, ref VolFlags, FSName, (uint)FSName.Capacity);
            return Convert.ToString(snum);
        }

        /// <summary>
        /// Encryption date
        /// </summary>
        /// <returns>Return string cipher date</returns>
        internal static string RijndaelEncrypt(DateTime aDate)
        {
            // Private control settings data.  
            string plainText       = aDate.ToShortDateString();    
            // The key is tied to the C: volume serial, so a string encrypted here decrypts only
            // where C: reports the same serial.
            string passPhrase      = GetVolumeSerial("C");     
            string saltValue       = "s@1tValue";        
            string hashAlgorithm   = "SHA1";             
            int    passwordIterations = 2;               
            // These values must stay identical to those in RijndaelDecrypt, or stored strings can
            // no longer be read back.
            string initVector      = "@1B2c3D4e5F6g7H8"; 
            int    keySize         = 256;                

            // Encrypt some input data.
            string cipherText = Encrypt(plainText,
                                        passPhrase,
                                        saltValue,
                                        hashAlgorithm,
                                        passwordIterations,
                                        initVector,
                                        keySize);

            return cipherText;
        }

        /// <summary>
        /// Decryption date
        /// </summary>
        /// <returns>Returm decryption date</returns>
        internal static DateTime RijndaelDecrypt(string cipherText)
        {
            string passPhrase      = GetVolumeSerial("C");     
            string saltValue       = "s@1tValue";        
            string hashAlgorithm   = "SHA1";             
            int    passwordIterations = 2;               
            string initVector      = "@1B2c3D4e5F6g7H8"; 
            int    keySize         = 256;                

            // Exceptions from Base64 parsing, decryption or date parsing are not caught here and
            // reach the caller.
            string decryptedText  = Decrypt(cipherText,
                                             passPhrase,
                                             saltValue,
                                             hashAlgorithm,
                                             passwordIterations,
                                             initVector,
                                             keySize );

            // Parses with the current culture, matching the culture-dependent ToShortDateString
            // output of RijndaelEncrypt; a culture change in between can swap day and month or
            // throw. The time of day is always midnight.
            return Convert.ToDateTime(decryptedText);          
        }

#endregion  // Public methods

    }
}
