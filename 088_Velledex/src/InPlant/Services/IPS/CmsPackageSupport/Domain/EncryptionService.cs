namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// A service for Rijndael encryption of a string.
    /// </summary>
    public static class EncryptionService
    {
        /// <summary>
        /// Encrypt text based on a <see cref="_password"/>.
        /// </summary>
        /// <param name="value">The text to be encrypted.</param>
        /// <param name="salt">Salt added to encryption.</param>
        /// <returns>The encrypted text.</returns>
        public static string Encrypt(string value, string salt)
        {
            return EncryptStringWithSalt(value, salt);
        }

        /// <summary>
        /// Encrypts a <see cref="string"/>.
        /// </summary>
        /// <param name="plainText">The original text to be encrypted.</param>
        /// <param name="salt"> The salt  for addtional hashing complexity/salt.</param>
        /// <returns>The cipher text as Base64.</returns>
        public static string EncryptStringWithSalt(string plainText, string salt)
        {
            byte[] encrypted;

            using (var rijAlg = NewRijndaelManaged(salt))
            {
                var EncryptionCryptoTransform = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, EncryptionCryptoTransform, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }

                        // Read only after the writer is disposed, because disposing it closes the
                        // CryptoStream, which writes the final padded block; reading earlier would
                        // lose it.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Output is padded to whole blocks: 5 ASCII characters become 16 bytes, which is 24
            // Base64 characters.
            return Convert.ToBase64String(encrypted);
        }


        /// <summary>
        /// Creates the managed RijndaelManaged cipher and comples a Key and IV from the  salt passed in.
        /// </summary>
        /// <param name="salt">The salt for hashing.</param>
        /// <returns>a instance of RijndaelManaged.</returns>
        private static RijndaelManaged NewRijndaelManaged(string salt)
        {
            var rijndaelManaged = new RijndaelManaged { BlockSize = 256 };
            if (salt == null)
            {
                throw new ArgumentNullException("salt");
            }
            // ASCII turns each non-ASCII character into '?', so salts differing only there derive
            // the same key.
            var saltValueBytes = Encoding.ASCII.GetBytes(salt);

            // Derive the key and IV from the password and salt using PBKDF2.
            var key = new OpenNETCF.Security.Cryptography.Rfc2898DeriveBytes(_password, saltValueBytes, 1000);

            var derivedKey = new RijndaelManaged();
            // With default sizes this draws 32 key bytes, then 16 IV bytes; the same password and
            // salt always yield the same pair, so equal plaintexts encrypt identically.
            derivedKey.Key = key.GetBytes(derivedKey.KeySize / 8);
            derivedKey.IV = key.GetBytes(derivedKey.BlockSize / 8);
            return derivedKey;
        }

        /// <summary>
        /// Changing this makes earlier ciphertexts undecryptable.
        /// </summary>
        private static string _password = "PASSWORD_PLACEHOLDER";

    }
}
