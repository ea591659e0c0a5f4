/*
 * Encodes a day count in base 31 with least significant digit first, pads short results with a
 * reserved character, and applies the Duration cipher. Decode strips that padding before
 * rebuilding the number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dordanor.License.Business
{
    class DurationEncryptor
    {
        private static readonly char[] Map = new char[] {
            'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '2', '3', '4', '5', '6', '7', '8', '9'
        };
        /// <summary>
        /// 'L' is not in Map, so padding can never be mistaken for a digit. It does appear in the
        /// Duration alphabet, so it survives the cipher.
        /// </summary>
        private const char ReservedChar = 'L';
  
        internal string Encode(long inp)
        {
            string s = "";
            int digit;
            int b = Map.Count();
            Dictionary<int, char> dict = Map.Select((v, i) => new { v, i }).ToDictionary(i => i.i, i => i.v);

            // Zero becomes "A". Padding turns it into "ALL", and Decode strips the Ls and reads 0.
            if (inp == 0)
                s = dict[0].ToString();
            while (inp > 0)
            {
                digit = (int)(inp % b);
                inp = inp / b;
                s += dict[digit];
            }
            // Only results shorter than 3 are padded. For example, 365 is 11*31+24, which gives
            // "3N" and then "3NL". Values of 29791 (31^3) or more produce over 3 characters.
            if (s.Length != 5)
            {
                s = s.PadRight(3, ReservedChar);
            }
            Cypher cypher = new Cypher();
            s = cypher.Encrypt(s, Cypher.CypherType.Duration);
            return s;
        }

        internal static long Decode(string encoded)
        {
            encoded = Cypher.Decrypt(encoded, Cypher.CypherType.Duration);
            while (encoded.EndsWith(ReservedChar.ToString()))
            {
                encoded = encoded.Remove(encoded.Length - 1, 1);
            }
            long result = 0;
            // A string made only of padding, such as the "LLL" produced by a negative input,
            // decodes to -1.
            if(encoded == "")
            {
                result = -1;//error result
            }
            else
            {
                int pos, val;
                int b = Map.Count();
                Dictionary<char, int> dict = Map.Select((v, i) => new { v, i }).ToDictionary(i => i.v, i => i.i);

                for (pos = encoded.Length - 1; pos >= 0; pos--)
                {
                    char c = encoded[pos];
                    // A character outside Map, after decryption, throws KeyNotFoundException here.
                    val = dict[c];
                   result = result * b + val;
                }
            }
            return result;
        } 
    }
}
