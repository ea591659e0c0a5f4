/*
 * Encrypts and decrypts strings and byte arrays with Rijndael, using a fixed IV and a static key
 * that is lengthened once from a module serial number. Byte inputs become uppercase hex text
 * before encryption and are recovered from hex after decryption, while string results are
 * hex-encoded ciphertext. Every public method funnels into EncryptStringToBytes or
 * DecryptStringFromBytes, and each of those calls VerifyEncryptionKeyForThisTrex before using
 * _key, so the key can change on the first successful call.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using Velledex.Dragon.Logging;
using Velledex.Dragon.Logging.Interfaces;
using Velledex.Dragon.LibSystemMX.Implementation;
using Velledex.Dragon.LibSystemMX.Interfaces;

namespace Velledex.Dragon.Utility
{
    public class DataEncryption
    {
        /// <summary>
        /// Shared by all calls and replaced by VerifyEncryptionKeyForThisTrex; its length also
        /// records whether the extension is still pending.
        /// </summary>
        static byte[] _key = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                              0x00, 0x00, 0x00, 0x00, 0x00};
        static readonly int InitialKeyLength = 20;
        static readonly int RequiredKeyLength = 32;
        static readonly byte[] Iv = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// I2C location of the module whose serial number completes the key.
        /// </summary>
        private const byte DtuMainModuleLocation = 81;
        /// <summary>
        /// All members are static, so instances are not needed.
        /// </summary>
        private DataEncryption() { }

        /// <summary>
        /// Bytes {0x0F, 0xA0} become the text "0FA0", which is then encrypted; DecryptBytes undoes
        /// both steps.
        /// </summary>
        public static byte[] EncryptBytes(byte[] sourceBytes)
        {
            return EncryptStringToBytes(ToHexString(sourceBytes));
        }

        public static byte[] DecryptBytes(byte[] sourceBytes)
        {
            // A failed decryption yields an empty string, which FromHexString turns into an empty
            // array rather than an exception.
            return FromHexString((DecryptStringFromBytes(sourceBytes)));
        }

        public static string EncryptString(string sourceStr)
        {
            return ToHexString(EncryptStringToBytes(sourceStr));
        }

        public static string DecryptString(string sourceStr)
        {
            return DecryptStringFromBytes(FromHexString(sourceStr));
        }

        public static byte[] EncryptToBytesFromString(string plainText)
        {
            return EncryptStringToBytes(plainText);
        }

        public static string DecryptBytesToString(byte[] sourceBytes)
        {
            return DecryptStringFromBytes(sourceBytes);
        }

        /// <summary>
        /// Two uppercase hex digits per byte; an empty array gives an empty string.
        /// </summary>
        private static string ToHexString(byte[] sourceData)
        {
            if (sourceData == null)
                throw new ArgumentNullException("sourceData");

            StringBuilder output = new StringBuilder();
            foreach (byte b in sourceData)
            {
                output.Append(b.ToString("X2"));
            }
            return output.ToString();
        }

        private static byte[] FromHexString(string sourceString)
        {
            if (sourceString == null)
                throw new ArgumentNullException("sourceString");
            StringBuilder output = new StringBuilder(sourceString);
            // Length / 2 drops an odd trailing digit: "ABC" yields the single byte 0xAB, and a
            // non-hex pair makes Convert.ToByte throw FormatException.
            byte[] outputBytes = new byte[output.Length / 2];
            for (int i = 0; i < outputBytes.Length; i++)
            {
                outputBytes[i] = Convert.ToByte(output.ToString().Substring(i * 2, 2), 16);
            }
            return outputBytes;
        }

        static byte[] EncryptStringToBytes(string plainText)
        {
            byte[] encryptedBytes = new byte[0];

            // Null or empty text gives an empty array without touching the key or the cipher.
            if (plainText == null || plainText.Length <= 0)
                return encryptedBytes;

            try
            {
                using (var rijAlg = Rijndael.Create())
                {
                    // Runs before Key is assigned so a lengthened key, once obtained, is the one
                    // used.
                    VerifyEncryptionKeyForThisTrex();
                    rijAlg.Key = _key;
                    rijAlg.IV = Iv;

                    // lastly Create an encryptor with the current key and IV
                    ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                    // write encrypted data to memory stream
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                            {
                                streamWriter.Write(plainText);
                            }
                            // Read after the writer is disposed, which closes the CryptoStream and
                            // flushes the final padded block into the memory stream.
                            encryptedBytes = memoryStream.ToArray();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var msg = "Exception Encrypting data:" + e;
                ErrorLogger.Events.Log(ErrorLogger.Events.Source, LogCategory.None, EventCategory.SoftwareCorrectableError, Priority.Low, msg, true);
                // Logs and then rethrows, so encryption failures reach the caller, unlike
                // decryption failures.
                throw;
            }
            return encryptedBytes;
        }

        private static string DecryptStringFromBytes(byte[] cipherText)
        {
            string dataStr = string.Empty;

            if (cipherText == null || cipherText.Length <= 0)
                return dataStr;

            try
            {
                using (var rijAlg = Rijndael.Create())
                {
                    VerifyEncryptionKeyForThisTrex();
                    rijAlg.Key = _key;
                    rijAlg.IV = Iv;

                    // lastly Create a decryptor with the current key and IV
                    ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                    // read encrypted data from memory stream
                    using (MemoryStream memoryStream = new MemoryStream(cipherText))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                dataStr = streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var msg = "Exception Decrypting data:" + e;
                // The failure is logged and swallowed, and the caller receives the empty string
                // set above.
                ErrorLogger.Events.Log(ErrorLogger.Events.Source, LogCategory.None, EventCategory.SoftwareCorrectableError, Priority.Low, msg, true);
            }
            return dataStr;
        }

        private static void VerifyEncryptionKeyForThisTrex()
        {
            // Only a 20-byte key is extended; once it is 32 bytes, every later call returns here
            // at once.
            if (_key.Length != InitialKeyLength)
                return;

            ILibSystemMx dtu = new LibSystemMx();
            var dtuCheckResult = dtu.I2CModuleCheckMx(DtuMainModuleLocation);
            // If the module check or the information read fails, _key is left unchanged and the
            // next encrypt or decrypt tries again.
            if (dtuCheckResult != 0)
            {
                return;
            }
            var systemInfo = new LibSystemMX.Interfaces.I2CSystemDataEx();
            dtuCheckResult = dtu.I2CGetSystemInformationExMx(DtuMainModuleLocation, ref systemInfo);
            if (dtuCheckResult != 0)
            {
                return;
            }
            var serialNumberStr = systemInfo.ModuleSerialNumber;
            // remove trailing null characters
            var dtuSerialNumber = serialNumberStr.TrimEnd(new char[]{ '\0'});
            byte[] dtuSerialNumberBuffer = System.Text.Encoding.ASCII.GetBytes(dtuSerialNumber);
            // The serial must be exactly 12 ASCII bytes to fill the space between 20 and 32 key
            // bytes.
            if (dtuSerialNumberBuffer.Length != 12)
            {
                var errorStr = string.Format("Trex Serial Number is unsupported length. Length {0}", dtuSerialNumberBuffer.Length);
                ErrorLogger.Events.Log(ErrorLogger.Events.Source, LogCategory.None, EventCategory.SoftwareCorrectableError, Priority.Low, errorStr, true);
                return;
            }
            var dtuKeyBuffer = new byte[RequiredKeyLength];
            _key.CopyTo(dtuKeyBuffer, 0);
            // The old key bytes occupy offsets 0-19, and the serial goes to offset 32 - 12 = 20,
            // filling offsets 20-31.
            dtuSerialNumberBuffer.CopyTo(dtuKeyBuffer, (RequiredKeyLength - 12));
            _key = dtuKeyBuffer;
        }
    }
}
