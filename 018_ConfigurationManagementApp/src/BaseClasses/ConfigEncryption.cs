/*
 * Encrypts and decrypts configuration files in place with DES, using one constant as both key and
 * IV, and can also return a file's decrypted text without changing the file. Each method reads the
 * whole file into memory first, returns at once for an empty file, and swallows every exception,
 * so callers get no signal when a step fails. EncryptFile and DecryptFile rewrite the file at the
 * same path, while GetFileOriginalContent only reads it.
 */
using ConfigurationManagementApp.Interfaces;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ConfigurationManagementApp.BaseClasses
{
    public class ConfigEncryption : IConfigEncryption
    {
        private const string EncryptionKey = "CHANGEME";

        public void EncryptFile(string sInputFilename)
        {
            FileStream fsEncrypted = null;
            CryptoStream cryptoStream = null;

            try
            {
                // The content is held in memory before the delete below, because the same path is
                // then recreated to hold the ciphertext.
                var fileContent = File.ReadAllBytes(sInputFilename);

                if (fileContent.Length == 0)
                {
                    return;
                }
                System.IO.File.Delete(sInputFilename);

                fsEncrypted = new FileStream(sInputFilename, FileMode.Create, FileAccess.ReadWrite);
                DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                // DES needs an 8-byte key and IV. The constant's ASCII bytes are used directly for
                // both, so changing its length makes these setters throw and the method falls into
                // the silent catch.
                DES.Key = ASCIIEncoding.ASCII.GetBytes(EncryptionKey);
                DES.IV = ASCIIEncoding.ASCII.GetBytes(EncryptionKey);
                ICryptoTransform desencrypt = DES.CreateEncryptor();
                cryptoStream = new CryptoStream(fsEncrypted, desencrypt, CryptoStreamMode.Write);

                // With the provider's default PKCS7 padding the output grows to the next multiple
                // of 8 bytes; for example 20 bytes become 24, and exactly 16 bytes also become 24
                // because a full padding block is added.
                cryptoStream.Write(fileContent, 0, fileContent.Length);

            }
            catch (Exception)
            {
                // IGNORE exception intentionally as if xml file is not encrypted then this is first time run while encryption
            }
            finally
            {
                // The crypto stream is disposed before the file stream because disposing it writes
                // the final padded block into the still-open file.
                if (cryptoStream != null)
                {
                    cryptoStream.Dispose();
                }

                if (fsEncrypted != null)
                {
                    fsEncrypted.Dispose();
                }
            }
        }

        public void DecryptFile(string sInputFilename)
        {
            FileStream fsDecrypted = null;
            CryptoStream encStream = null;

            try
            {


                var fileContent = File.ReadAllBytes(sInputFilename);

                if (fileContent.Length == 0)
                {
                    return;
                }

                DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                DES.Key = ASCIIEncoding.ASCII.GetBytes(EncryptionKey);
                DES.IV = ASCIIEncoding.ASCII.GetBytes(EncryptionKey);
                ICryptoTransform desdecrypt = DES.CreateDecryptor();
                // The whole buffer is decrypted before the file is deleted. Input that is not
                // valid ciphertext, such as a plain file whose length is not a multiple of 8 or
                // whose padding does not check, throws here and leaves the file as it was.
                var decryptedContent = desdecrypt.TransformFinalBlock(fileContent, 0, fileContent.Length);

                System.IO.File.Delete(sInputFilename);

                fsDecrypted = new FileStream(sInputFilename, FileMode.Create, FileAccess.ReadWrite);
                fsDecrypted.Write(decryptedContent, 0, decryptedContent.Length);

            }
            catch (Exception)
            {
                // IGNORE exception intentionally as if xml file is not decrypted then this is first time run while decryption
            }
            finally
            {
                if (encStream != null)
                {
                    encStream.Dispose();
                }

                if (fsDecrypted != null)
                {
                    fsDecrypted.Dispose();
                }
            }
        }

        public string GetFileOriginalContent(string sInputFilename)
        {
            FileStream fsDecrypted = null;
            CryptoStream encStream = null;
            string fileContent = string.Empty;
            try
            {


                var encryptedContent = File.ReadAllBytes(sInputFilename);

                if (encryptedContent.Length == 0)
                {
                    return fileContent;
                }

                DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                DES.Key = ASCIIEncoding.ASCII.GetBytes(EncryptionKey);
                DES.IV = ASCIIEncoding.ASCII.GetBytes(EncryptionKey);

                // The earlier byte read only checks for an empty file. Here the file is reopened
                // and decrypted as a stream, and StreamReader turns the result into text.
                fsDecrypted = new FileStream(sInputFilename, FileMode.Open, FileAccess.Read);
                ICryptoTransform desdecrypt = DES.CreateDecryptor();
                encStream = new CryptoStream(fsDecrypted, desdecrypt, CryptoStreamMode.Read);

                using (StreamReader sr = new StreamReader(encStream))
                {
                    fileContent = sr.ReadToEnd();
                }

            }
            catch (Exception)
            {
                // IGNORE exception intentionally as if xml file is not decrypted then this is first time run while decryption
            }
            finally
            {
                if (encStream != null)
                {
                    encStream.Dispose();
                }

                if (fsDecrypted != null)
                {
                    fsDecrypted.Dispose();
                }
            }

            // An empty string comes back both for an empty file and for any failure, so callers
            // cannot tell the two apart.
            return fileContent;
        }
    }
}
