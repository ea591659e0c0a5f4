/*
 * Turns a date into a Base64 string with Rijndael in CBC mode and back again, keyed by the serial
 * number of the C: volume. RijndaelEncrypt and RijndaelDecrypt fix the parameters, read the serial
 * through GetVolumeInformation and hand off to the generic Encrypt and Decrypt. Those two
 * round-trip only when given the same pass phrase and initialisation vector. The date travels as
 * its short-date string, so the round trip depends on the current culture's date format.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Runtime.InteropServices;

namespace EvreRex.TextViewer
{
	/// <summary>
	/// This class has methods to encrypt and 
	/// decrypt a data by means of a Rijndael symetric 
	/// alghorytm.
	/// </summary>
	internal class RijndaelSimple
	{
		/// <summary>
		/// Win32 call that fills in volume details for a root path; only the serial number
		/// out-parameter is read by this class.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern long GetVolumeInformation(
			string PathName, 
			StringBuilder VolumeNameBuffer, 
			UInt32 VolumeNameSize, 
			ref UInt32 VolumeSerialNumber, 
			ref UInt32 MaximumComponentLength, 
			ref UInt32 FileSystemFlags, 
			StringBuilder FileSystemNameBuffer, 
			UInt32 FileSystemNameSize);

		/// <summary>
		/// Encrypts the UTF-8 bytes of plainText and returns the ciphertext as Base64; the key and
		/// IV are the raw ASCII bytes of passPhrase and initVector.
		/// </summary>
		public static string Encrypt (
			string plainText,
			string passPhrase,
			string saltValue,
			string hashAlgorithm,
			int passwordIterations,
			string initVector,
			int keySize)
		{
			byte[] initVectorBytes = Encoding.ASCII.GetBytes (initVector);
			byte[] saltValueBytes = Encoding.ASCII.GetBytes (saltValue);
			byte[] plainTextBytes = Encoding.UTF8.GetBytes (plainText);
			byte[] keyBytes = Encoding.ASCII.GetBytes(passPhrase);

			RijndaelManaged symmetricKey = new RijndaelManaged ();
			symmetricKey.Mode = CipherMode.CBC;
			ICryptoTransform encryptor = symmetricKey.CreateEncryptor (keyBytes, initVectorBytes);
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
			cryptoStream.Write (plainTextBytes, 0, plainTextBytes.Length);
			// FlushFinalBlock pads and writes the last block; without it the final partial block
			// would be missing from memoryStream.
			cryptoStream.FlushFinalBlock ();
			byte[] cypherTextBytes = memoryStream.ToArray ();
			memoryStream.Close ();
			cryptoStream.Close ();
			string cypherText = Convert.ToBase64String (cypherTextBytes);
			return cypherText;
		}
		
		/// <summary>
		/// Reverses Encrypt: decodes the Base64 text, decrypts it with the same key and IV bytes,
		/// and turns the recovered bytes back into UTF-8 text. Malformed Base64 or a wrong key or
		/// IV throws.
		/// </summary>
		public static string Decrypt(
			string cipherText,
			string passPhrase,
			string saltValue,
			string hashAlgorithm,
			int passwordIterations,
			string initVector, 
			int keySize)
		{
			byte[] initVectorBytes = Encoding.ASCII.GetBytes (initVector);
			byte[] saltValueBytes = Encoding.ASCII.GetBytes (saltValue);
			byte[] cypherTextBytes = Convert.FromBase64String (cipherText);
			byte[] keyBytes = Encoding.ASCII.GetBytes(passPhrase);

			RijndaelManaged symmetricKey = new RijndaelManaged ();
			symmetricKey.Mode = CipherMode.CBC;
			ICryptoTransform decryptor = symmetricKey.CreateDecryptor (keyBytes, initVectorBytes);
			MemoryStream memoryStream = new MemoryStream(cypherTextBytes);
			CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
			// Padding only adds bytes, so the ciphertext length is an upper bound for the
			// plaintext and this buffer is large enough.
			byte[] plainTextBytes = new byte[cypherTextBytes.Length];
			int decryptedByteCount = cryptoStream.Read (plainTextBytes, 0, plainTextBytes.Length);
			memoryStream.Close ();
			cryptoStream.Close ();
			// Only decryptedByteCount bytes are decoded, which drops the unused tail of the
			// buffer.
			string plainText = Encoding.UTF8.GetString (plainTextBytes, 0, decryptedByteCount);
			return plainText;
		}

		/// <summary>
		/// Provides a unique number for this concrete computer.
		/// </summary>
		/// <param name="strDriveLetter">Drive letter of the harddisc, e.g. "C"</param>
		/// <returns>number as string</returns>
		internal static string GetVolumeSerial(string strDriveLetter)
		{
			UInt32 serNum = 0;
			UInt32 maxCompLen = 0;
			StringBuilder VolLabel = new StringBuilder(256); // Label
			UInt32 VolFlags = 0;
			StringBuilder FSName = new StringBuilder(256);
			// Turns a bare letter into a root path, e.g. "C" becomes C:\ as GetVolumeInformation
			// expects.
			strDriveLetter += ":\\";
			long Ret = GetVolumeInformation(
				strDriveLetter, 
				VolLabel, 
				(UInt32)VolLabel.Capacity, 
				ref serNum, 
				ref maxCompLen, 
				ref VolFlags, 
				FSName, 
				(UInt32)FSName.Capacity);

			// The serial is returned as an unsigned decimal string and used directly as the pass
			// phrase.
			return Convert.ToString (serNum);
		}

		/// <summary>
		/// Encrypts date using simple methods.
		/// </summary>
		/// <param name="aDate">
		/// Must be checked before.
		/// </param>
		internal static string RijndaelEncrypt(DateTime aDate)
		{
			// The short date form depends on the culture; RijndaelDecrypt parses it back with
			// Convert.ToDateTime under the current culture, so both sides need the same date
			// format.
			string plainText = aDate.ToShortDateString();
			// The key comes from this machine's C: volume, so a value written on one volume does
			// not decrypt on another volume with a different serial.
			string passPhrase = GetVolumeSerial("C");
			string saltValue = "s@1tValue";
			string hashAlgorithm = "SHA1";
			int passwordIterations = 2;
			string initVector = "@1B2c3D4e5F6g7H8";
			int keySize = 256;

			string cypherText = Encrypt(
				plainText,
				passPhrase,
				saltValue,
				hashAlgorithm,
				passwordIterations,
				initVector,
				keySize);
			return cypherText;
		}

		/// <summary>
		/// Decrypts date using simple methods.
		/// </summary>
		/// <exception cref="FormatException">more info in <see cref="Convert.ToDateTime"/></exception>
		/// <param name="cipherText">Encrypted date</param>
		internal static DateTime RijndaelDecrypt(string cipherText)
		{
			// These values have to match RijndaelEncrypt exactly, or decryption throws or yields
			// unreadable text.
			string passPhrase = GetVolumeSerial("C");
			string saltValue = "s@1tValue";
			string hashAlgorithm = "SHA1";
			int passwordIterations = 2;
			string initVector = "@1B2c3D4e5F6g7H8";
			int keySize = 256;

			string plainText = Decrypt(
				cipherText,
				passPhrase,
				saltValue,
				hashAlgorithm,
				passwordIterations,
				initVector,
				keySize);
			// Throws FormatException when the decrypted text is not a date in the current culture.
			return Convert.ToDateTime(plainText);
		}
	}
}
