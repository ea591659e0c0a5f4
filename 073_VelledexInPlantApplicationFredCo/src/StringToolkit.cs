using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Velledex.InPlant.Application.Fred.Common.Helpers
{
    /// <summary>
    /// Defines the <see cref="StringToolkit" />
    /// </summary>
    public class StringToolkit
    {
        /// <summary>
        /// The ConvertToUnSecure
        /// </summary>
        /// <param name="secString">The secString<see cref="SecureString"/></param>
        /// <returns>The <see cref="string"/></returns>
        public string ConvertToUnSecureString(SecureString secString)
        {
            // Starts at zero so the finally block can run even when the method returns before any
            // buffer is allocated.
            var ptr = IntPtr.Zero;
            try
            {
                if (secString == null)
                {
                    return string.Empty;
                }

                ptr = Marshal.SecureStringToGlobalAllocUnicode(secString);
                // The result is a normal managed string, so the plain text stays in memory until
                // garbage collection.
                return Marshal.PtrToStringUni(ptr);
            }
            catch (ArgumentNullException)
            {
                return string.Empty;
            }
            finally
            {
                // Wipes the unmanaged copy before freeing it; there is none after the early null
                // return (Mono's ZeroFreeGlobalAllocUnicode does not take a null pointer).
                if (ptr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(ptr);
                }
            }
        }

        /// <summary>
        /// Convert string to secure string
        /// </summary>
        /// <param name="str">input string</param>
        /// <returns>secure string</returns>
        public SecureString ConvertToSecureString(string str)
        {
            // Always returns a new, writable, non-null instance; null or empty input gives an
            // empty SecureString that the caller must dispose.
            var secureString = new SecureString();

            if (!string.IsNullOrEmpty(str))
            {
                foreach (var c in str.ToCharArray())
                {
                    secureString.AppendChar(c);
                }
            }

            return secureString;
        }
    }
}
