/*
 * Provides null-checked string comparison extensions in pairs. The plain-named method compares
 * ordinally while ignoring case, and its Case-suffixed twin compares ordinally with exact case.
 * Every method throws ArgumentNullException if either argument is null, so a null input never
 * yields false.
 */
using System;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// A class containing extension methods for System.String.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True if {strB} is same to {strA} (case-insensitive).
        /// </summary>
        public static bool Cmp(this string strA, string strB)
        {
            if (strA == null)
                throw new ArgumentNullException("strA");
            if (strB == null)
                throw new ArgumentNullException("strB");

            // Compare returns 0 only when both strings have the same length and characters, so
            // "ABC".Cmp("abc") is true while "ABC".CmpCase("abc") is false.
            return String.Compare(strA, strB, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// True if {strB} is same to {strA} (case-sensitive).
        /// </summary>
        public static bool CmpCase(this string strA, string strB)
        {
            if (strA == null)
                throw new ArgumentNullException("strA");
            if (strB == null)
                throw new ArgumentNullException("strB");

            return String.Compare(strA, strB, StringComparison.Ordinal) == 0;
        }

        /// <summary>
        /// True when strA starts with strB, ignoring case; an empty strB always matches, so
        /// "x".HasPrefix("") is true.
        /// </summary>
        public static bool HasPrefix(this string strA, string strB)
        {
            if (strA == null)
                throw new ArgumentNullException("strA");
            if (strB == null)
                throw new ArgumentNullException("strB");

            return strA.StartsWith(strB, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasPrefixCase(this string strA, string strB)
        {
            if (strA == null)
                throw new ArgumentNullException("strA");
            if (strB == null)
                throw new ArgumentNullException("strB");

            return strA.StartsWith(strB, StringComparison.Ordinal);
        }

        /// <summary>
        /// True when strA ends with strB, ignoring case, so "Setup.EXE".HasSuffix(".exe") is true
        /// but HasSuffixCase gives false.
        /// </summary>
        public static bool HasSuffix(this string strA, string strB)
        {
            if (strA == null)
                throw new ArgumentNullException("strA");
            if (strB == null)
                throw new ArgumentNullException("strB");

            return strA.EndsWith(strB, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasSuffixCase(this string strA, string strB)
        {
            if (strA == null)
                throw new ArgumentNullException("strA");
            if (strB == null)
                throw new ArgumentNullException("strB");

            return strA.EndsWith(strB, StringComparison.Ordinal);
        }

        public static bool Has(this string strA, string strB)
        {
            if (strA == null)
                throw new ArgumentNullException("strA");
            if (strB == null)
                throw new ArgumentNullException("strB");

            // IndexOf returns -1 only when strB is absent; an empty strB is found at index 0, so
            // every string Has the empty string.
            return strA.IndexOf(strB, StringComparison.OrdinalIgnoreCase) != -1;
        }

        public static bool HasCase(this string strA, string strB)
        {
            if (strA == null)
                throw new ArgumentNullException("strA");
            if (strB == null)
                throw new ArgumentNullException("strB");

            return strA.IndexOf(strB, StringComparison.Ordinal) != -1;
        }
    }
}
