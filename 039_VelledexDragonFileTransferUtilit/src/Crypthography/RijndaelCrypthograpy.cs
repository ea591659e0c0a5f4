using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Crypthography.Interfaces;

namespace Velledex.InPlant.Common.Crypthography.RijndaelCrypthograpy
{
    /// <summary>
    /// Rijndael (AES-256, CBC) encryption of a string. The cipher key and IV are derived from the
    /// key and a random salt with PBKDF2; the Base64 result is the salt followed by the cipher text.
    /// </summary>
    public class RijndaelCrypthograpy : ICryphtograpy
    {
        private const int SaltLength = 16;
        private const int Iterations = 1000;

        public Task<string> EncryptStringWithSalt(string plainText, string key)
        {
            if (plainText == null)
                throw new ArgumentNullException("plainText");

            var salt = new byte[SaltLength];
            using (var random = new RNGCryptoServiceProvider())
                random.GetBytes(salt);

            using (var rijndael = NewRijndaelManaged(key, salt))
            using (var output = new MemoryStream())
            {
                output.Write(salt, 0, salt.Length);
                using (var cryptoStream = new CryptoStream(output, rijndael.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var plainBytes = Encoding.UTF8.GetBytes(plainText);
                    cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                }

                return Task.FromResult(Convert.ToBase64String(output.ToArray()));
            }
        }

        public Task<string> DecryptStringWithSalt(string cipherText, string key)
        {
            if (cipherText == null)
                throw new ArgumentNullException("cipherText");

            var cipherBytes = Convert.FromBase64String(cipherText.Trim());
            if (cipherBytes.Length <= SaltLength)
                throw new CryptographicException("The cipher text is too short");

            var salt = new byte[SaltLength];
            Array.Copy(cipherBytes, salt, SaltLength);

            using (var rijndael = NewRijndaelManaged(key, salt))
            using (var input = new MemoryStream(cipherBytes, SaltLength, cipherBytes.Length - SaltLength))
            using (var cryptoStream = new CryptoStream(input, rijndael.CreateDecryptor(), CryptoStreamMode.Read))
            using (var reader = new StreamReader(cryptoStream, Encoding.UTF8))
            {
                return Task.FromResult(reader.ReadToEnd());
            }
        }

        private static RijndaelManaged NewRijndaelManaged(string key, byte[] salt)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            using (var derivedBytes = new Rfc2898DeriveBytes(key, salt, Iterations))
            {
                var rijndael = new RijndaelManaged { KeySize = 256, BlockSize = 128 };
                rijndael.Key = derivedBytes.GetBytes(rijndael.KeySize / 8);
                rijndael.IV = derivedBytes.GetBytes(rijndael.BlockSize / 8);
                return rijndael;
            }
        }
    }
}
