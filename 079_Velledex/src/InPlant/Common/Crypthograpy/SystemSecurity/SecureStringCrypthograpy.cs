using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Velledex.InPlant.Common.Crypthograpy.SystemSecurity
{
    /// <summary>
    /// Protects a SecureString for storage with the system's data protection for the current
    /// user, so only that user on this machine can read it back.
    /// </summary>
    public static class SecureStringCrypthograpy
    {
        /// <summary>
        /// Returns the protected text as Base64.
        /// </summary>
        public static string EncryptString(SecureString input)
        {
            var protectedData = ProtectedData.Protect(Encoding.Unicode.GetBytes(ToInsecureString(input)), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedData);
        }

        public static SecureString DecryptString(string encryptedData)
        {
            var plainData = ProtectedData.Unprotect(Convert.FromBase64String(encryptedData), null, DataProtectionScope.CurrentUser);
            return ToSecureString(Encoding.Unicode.GetString(plainData));
        }

        public static SecureString ToSecureString(string input)
        {
            var secure = new SecureString();
            foreach (var character in input)
            {
                secure.AppendChar(character);
            }

            secure.MakeReadOnly();
            return secure;
        }

        private static string ToInsecureString(SecureString input)
        {
            var pointer = Marshal.SecureStringToBSTR(input);
            try
            {
                return Marshal.PtrToStringBSTR(pointer);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(pointer);
            }
        }
    }
}
