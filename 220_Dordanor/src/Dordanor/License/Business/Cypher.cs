/*
 * Provides a reversible shift cipher over fixed alphabets. Encrypt reverses the text, then moves
 * each character forward by a per-type offset within that type's alphabet, wrapping past the end.
 * Decrypt moves each character back by the same offset and then reverses the text again. GetKey
 * picks the alphabet and offset for each CypherType, so a string must be decrypted with the same
 * type it was encrypted with. Each license encoder runs its output through this class, and
 * LicenseKey applies it once more over the assembled key.
 */
using System;
using System.Linq;

namespace Dordanor.License.Business
{
    class Cypher
    {
        public enum CypherType
        {
            Date,
            Duration,
            AppId,
            SerialNo
        }
        /// <summary>
        /// Each alphabet constant pairs with the Move offset below it. The offset is smaller than
        /// the alphabet length, so one wrap step is always enough.
        /// </summary>
        const string KeyDate = "jfk1g5tm3y6vh7sp82can9dxlrw0eb4quz";
        const int MoveDate = 10;

        const string KeyAppId = "jfk1g5tm3y6vh7sp82can9dxlrw0eb4quzoi";
        const int MoveAppId = 10;

        const string KeyDuration = "jfk1g5tm3y6vh7sp82can9dxlrw0eb4quz";
        const int MoveDuration = 7;

        const string KeySerialNo = "3y6vh7sp82can9dxlrw0eb4quzjfk1g5tm";
        const int MoveSerialNo = 9;

        /// <summary>
        /// Replaces the every character in the plain text with the charater in the cipher text at the same place
        /// </summary>
        public string Encrypt(string plainText, CypherType cypherType)
        {
            // Reversing happens before substitution here and after substitution in Decrypt, so the
            // two steps undo each other in mirror order.
            plainText = ReverseString(plainText);
            int CypherMove;
            var key = GetKey(cypherType, out CypherMove);
            char[] plainArray = new char[plainText.Length];
            for(int i = 0; i < plainText.Length; i++)
            {
                // If a character is missing from the alphabet, IndexOf gives -1. With a positive
                // offset that still lands on a valid index, so Encrypt does not throw, but Decrypt
                // cannot recover that character.
                var indx = key.IndexOf(plainText[i]);
                indx += CypherMove;
                // For example, in the 34-character Date alphabet, index 30 plus offset 10 gives
                // 40, which is past 33, so it wraps to 6.
                if(indx > key.Length - 1)
                {
                    indx = indx - key.Length;
                }
                plainArray[i] = key[indx];
            }
            return new string(plainArray);
        }
        /// <summary>
        /// Replaces the every character in the cipher text with the charater in the plain text at the same place
        /// </summary>
        public static string Decrypt(string cipherText, CypherType cyperType)
        {
            char[] dCipherArray = new char[cipherText.Length];

            int intCypherMove;
            var cipherKey = GetKey(cyperType, out intCypherMove);
            for (int i = 0; i < cipherText.Length; i++)
            {
                var indx = cipherKey.IndexOf(cipherText[i]);
                indx -= intCypherMove;
                // This reverses the Encrypt example: index 6 minus 10 gives -4, and 34 + (-4)
                // gives 30.
                if (indx < 0)
                {
                    indx = cipherKey.Length + indx;
                }
                dCipherArray[i] = cipherKey[indx];
            }
            string encoded = new string(dCipherArray);
            encoded = ReverseString(encoded);
            return encoded;
        }
        public static string ReverseString(string s)
        {
            char[] arr = s.ToCharArray();
            Array.Reverse(arr);
            return new string(arr);
        }

        public static string GetKey(CypherType cypherType, out int intCypherMove)
        {
            // The value 10 is only kept by the default branch, which also falls back to the Date
            // alphabet for an unlisted enum value.
            intCypherMove = 10;
            switch (cypherType)
            {
                case CypherType.Date:
                    intCypherMove = MoveDate;
                    return KeyDate.ToUpper();
                case CypherType.Duration:
                    intCypherMove = MoveDuration;
                    return KeyDuration.ToUpper();
                case CypherType.SerialNo:
                    intCypherMove = MoveSerialNo;
                    return KeySerialNo.ToUpper();
                case CypherType.AppId:
                    intCypherMove = MoveAppId;
                    return KeyAppId.ToUpper();
                default:
                    return KeyDate.ToUpper();
            }
        }

    }
}
