/*
 * Encodes a calendar date by reading it as the number yyyyMMdd and writing that number in base 31
 * with the symbols in map. Digits are emitted least significant first, and the result goes through
 * the Date cipher. Decode decrypts, rebuilds the number from the last character back, and parses
 * it into a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dordanor.License.Business
{
    class DateEncrpytor
    {
        /// <summary>
        /// There are 31 symbols, so the encoding is base 31, and a symbol's position in the array
        /// is its digit value.
        /// </summary>
        static char[] map = new char[] {
            'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '2', '3', '4', '5', '6', '7', '8', '9'
        };
        internal string Encode(DateTime dt)
        {
            // For example, 15 March 2021 becomes 20210315. Any year from 1000 to 2862 yields a
            // number between 31^4 and 31^5, so the output is always 5 characters, which LicenseKey
            // relies on.
            Int64 n = Convert.ToInt64(dt.ToString("yyyyMMdd"));
            int digit;
            int b = map.Count();
            Dictionary<int, char> dict = map.Select((v, i) => new { v, i }).ToDictionary(i => i.i, i => i.v);
            string s = "";
            if (n == 0)
                return dict[0].ToString();
            while (n > 0)
            {
                digit = (int)(n % b);
                n = n / b;
                s += dict[digit];
            }

            Cypher cypher = new Cypher();
            s = cypher.Encrypt(s, Cypher.CypherType.Date);
            return s;
        }
        internal static DateTime Decode(string encoded)
        {
            encoded = Cypher.Decrypt(encoded, Cypher.CypherType.Date);
            DateTime dec = DateTime.MinValue;
            int pos, val;
            int b = map.Count();
            Dictionary<char, int> dict = map.Select((v, i) => new { v, i }).ToDictionary(i => i.v, i => i.i);
            Int64 result = 0;
            // The loop walks backward because Encode appended the most significant digit last.
            for (pos = encoded.Length - 1; pos >= 0; pos--)
            {
                char c = encoded[pos];
                val = dict[c];
                result = result * b + val;
            }
            // Padding restores the leading zeros of a year below 1000 so the fixed substring
            // positions still pick out year, month and day.
            var date = result.ToString().PadLeft(8, '0');
            dec = new DateTime(int.Parse(date.Substring(0, 4)), int.Parse(date.Substring(4, 2)), int.Parse(date.Substring(6, 2)));
            return dec;
        }
    }
    
}
