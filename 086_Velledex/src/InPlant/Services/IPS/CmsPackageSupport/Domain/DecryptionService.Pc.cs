/*
 * Decrypts Base64 ciphertext with a Rijndael cipher whose key and IV come from PBKDF2 over a fixed
 * password and the caller's salt. Decrypt forwards to DecryptStringWithSalt, which gets the cipher
 * from NewRijndaelManaged and reads the plaintext through a decrypting stream, turning any
 * exception into null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
    public static class DecryptionService
    {
        private static string _password = "PASSWORD_PLACEHOLDER";

        public static string Decrypt(string value, string salt)
        {
            return DecryptStringWithSalt(value, salt);
        }

        public static string DecryptStringWithSalt(string cipherText, string salt)
        {
            string plaintext = null;
            try
            {
                using (RijndaelManaged rijAlg = NewRijndaelManaged(salt))
                {
                    ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
                    byte[] cipher = Convert.FromBase64String(cipherText);

                    using (var msDecrypt = new MemoryStream(cipher))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (var srDecrypt = new StreamReader(csDecrypt))
                            {
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Null here means decryption failed, for example because the salt was null, the text
            // was not Base64 or the key did not match.
            return plaintext;
        }

        private static RijndaelManaged NewRijndaelManaged(string salt)
        {
            var rijAlg = new RijndaelManaged();
            rijAlg.BlockSize = 256;
            if (salt == null)
                throw new ArgumentNullException("salt");

            var saltBytes = Encoding.ASCII.GetBytes(salt);
            // The salt's ASCII bytes and the 1000 iterations must match the ones used to encrypt,
            // or a different key is derived.
            var key = new Rfc2898DeriveBytes(_password, saltBytes, 1000);
            var rijAlg2 = new RijndaelManaged();
            // A new RijndaelManaged defaults to a 256-bit key and a 128-bit block, so the key
            // takes the first 32 derived bytes and the IV the next 16. Swapping these two calls
            // would change both values.
            rijAlg2.Key = key.GetBytes(rijAlg2.KeySize / 8);
            rijAlg2.IV = key.GetBytes(rijAlg2.BlockSize / 8);
            return rijAlg2;
        }
    }
}
