/*
 * Extension methods that parse hex text into numbers and re-read a number's hex digits as a
 * decimal value.
 */
using System;
using System.Globalization;

namespace Velledex.InPlant.Services.IPS.DdImportService
{
    /// <summary>
    /// Number conversion class
    /// </summary>
    public static class TypeMapper
    {
        public static UInt64 HextoUlong(this string hexNumber)
        {

            // The prefix check is case-insensitive, so "0x1A" and "0X1A" both become "1A", which
            // parses to 26; parsing goes through int before widening to ulong.
            if (hexNumber.ToUpper().StartsWith("0X"))
            {
                return (ulong)int.Parse(hexNumber.Remove(0, 2), NumberStyles.HexNumber);
            }
            else
            {
                return (ulong)int.Parse(hexNumber, NumberStyles.HexNumber);
            }
        }

        public static ulong UlongtoHex(this ulong number, int digits)
        {

           // Pads the hex text to the requested width, or to six digits for any other width, then
           // parses it as decimal: 18 with width 4 gives "0012", so 12; hex letters, as in 26
           // ("001a"), make ulong.Parse throw.
           if(digits == 5)
            {
                return ulong.Parse(string.Format("{0:x5}", number));
            }
            else if (digits == 4)
            {
                return ulong.Parse(string.Format("{0:x4}", number));
            }
            else if (digits == 3)
            {
                return ulong.Parse(string.Format("{0:x3}", number));
            }
            else if (digits == 2)
            {
                return ulong.Parse(string.Format("{0:x2}", number));
            }
            else if (digits == 1)
            {
                return ulong.Parse(string.Format("{0:x1}", number));
            }
            else
            {
                return ulong.Parse(string.Format("{0:x6}", number));
            }
        }
    }
}
