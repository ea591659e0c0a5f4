/*
 * Maps each character of an identifier through a substitution between two fixed alphabets, then
 * passes the result through the AppId shift in Cypher. Decode undoes the shift first and then the
 * substitution.
 */
using System;

namespace Dordanor.License.Business
{
    class AppEncryptor
    {
        /// <summary>
        /// Both alphabets are uppercased on every Encode or Decode call. A character at index i in
        /// key becomes the character at index i in key2, and Decode maps back from key2 to key.
        /// </summary>
        private static string key = "3y6vh7sp82can9dxlrw0eb4quizjfk1go5tm";
        private static string key2 = "eb4quzj3y6vhcan9dxlrwfkg5tm7sp8210io";
        /// <summary>
        /// Auto rotate and replaces the character
        /// </summary>
        internal string Encode(string AppId)
        {
            // Input is uppercased so it can match the uppercased alphabets. A character found in
            // neither alphabet gives IndexOf -1, and indexing with -1 throws
            // IndexOutOfRangeException.
            AppId = AppId.ToUpper();
            string Encoded = "";
            key = key.ToUpper();
            key2 = key2.ToUpper();

            for (int i = 0; i < AppId.Length; i++)
            {
                var indx = key.IndexOf(AppId[i]);
                Encoded += key2[indx];
            }
            Cypher cypher = new Cypher();
            Encoded = cypher.Encrypt(Encoded, Cypher.CypherType.AppId);
            return Encoded;
        }
        /// <summary>
        /// Replaces the character and rotates back
        /// </summary>
        internal static string Decode(string encoded)
        {
            string Decoded = "";
            encoded = Cypher.Decrypt(encoded, Cypher.CypherType.AppId);
            key = key.ToUpper();
            key2 = key2.ToUpper();
            for (int i = 0; i < encoded.Length; i++)
            {
                var indx = key2.IndexOf(encoded[i]);
                Decoded += key[indx];
            }
            return Decoded;
        }

    }
}
