/*
 * Finds a license blob, decrypts it with Triple DES, and checks its SHA-1 RSA signature against
 * the executing assembly's public key. It then parses the product entries and lets a
 * caller-supplied handler accept one. The three-argument Read searches the calling assembly's
 * manifest resources, then the executing assembly's, then a file next to the executing assembly,
 * for a name ending in "<assembly name>.lic". The static constructor fills k and p, which the
 * stream-level Read uses as key, IV source and CSP key blob. A normal return means accepted; any
 * rejection ends in an exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using TalraZo.System.Runtime.Serialization;

namespace System
{
    internal sealed class LicenseReader
    {
        static LicenseReader()
        {
            k = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            LicenseReader.Prefix = "TalraZo";

            Assembly assembly = Assembly.GetExecutingAssembly();
            byte[] p1 = assembly.GetName().GetPublicKey();
            // Skips the first 12 bytes of the public key. For example, a 160-byte key gives a
            // 148-byte p, which later serves as both IV source and CSP blob.
            p = new byte[p1.Length - 12];
            System.Buffer.BlockCopy(p1, 12, p, 0, p.Length);
        }

        internal static byte[] p;
        internal static byte[] k;
        private static string Prefix;
        internal static bool licenseRead = false;

        /// <summary>
        /// Checks a SHA-1 RSA signature with explicit key parameters. A CryptographicException,
        /// such as one from a malformed key or signature, yields false instead of propagating.
        /// </summary>
        internal static bool VerifySignedHash(byte[] bytes, byte[] signature, RSAParameters key)
        {
            bool iiResult = false;
            try
            {
                RSACryptoServiceProvider rsapro = new RSACryptoServiceProvider();
                rsapro.ImportParameters(key);
                iiResult = rsapro.VerifyData(bytes, new SHA1CryptoServiceProvider(), signature);
            }
            catch (CryptographicException)
            {
                iiResult = false;
            }
            return iiResult;
        }

        /// <summary>
        /// XORs a in place with b repeated cyclically and returns the same array; a null a or a
        /// null or empty b leaves a unchanged. Example: a of length 5 with b = {x, y} uses x, y, x,
        /// y, x. Applying it twice with the same b restores the input.
        /// </summary>
        internal static byte[] Decrypt(byte[] a, params byte[] b)
        {
            if (a != null && b != null && b.Length > 0)
            {
                int i = 0;
                for (int ii = 0; ii < a.Length; ii++)
                {
                    a[ii] = (byte)(a[ii] ^ b[i]);
                    if (i + 1 < b.Length)
                    {
                        i++;
                    }
                    else
                    {
                        i = 0;
                    }
                }
            }
            return a;
        }

        /// <summary>
        /// Decrypts the whole stream into memory, then expects an int32 data length of at most
        /// 4096, the data, an int32 signature length under 1024, and the signature. It returns the
        /// data only when the signature verifies; otherwise it returns an empty array.
        /// </summary>
        internal static byte[] Read(Stream stream, byte[] k, byte[] p)
        {
            byte[] result = new byte[0];

            using (MemoryStream temp = new MemoryStream(512))
            {
                TripleDESCryptoServiceProvider decrypter = new TripleDESCryptoServiceProvider();

                byte[] iv = new byte[8];
                // Triple DES uses an 8-byte block, so the IV is the first 8 bytes of p.
                System.Buffer.BlockCopy(p, 0, iv, 0, 8);
                using (Stream csr = new CryptoStream(stream, decrypter.CreateDecryptor(k, iv), CryptoStreamMode.Read))
                {
                    int read;
                    byte[] buffer = new byte[256];
                    while ((read = csr.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        temp.Write(buffer, 0, read);
                    }
                }

                if (temp.Length > 0)
                {
                    temp.Position = 0;
                   
                    using (BinaryReader br = new BinaryReader(temp))
                    {
                        int length = br.ReadInt32();

                        // A negative length passes this check, but ReadBytes then throws
                        // ArgumentOutOfRangeException; a truncated buffer makes ReadInt32 throw
                        // EndOfStreamException.
                        if (length <= 4096)
                        {
                            byte[] data = br.ReadBytes(length);

                            length = br.ReadInt32();

                            if (length < 1024)
                            {
                                byte[] signature = br.ReadBytes(length);

                                RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
                                provider.ImportCspBlob(p);
                                if (provider.VerifyData(data, new SHA1CryptoServiceProvider(), signature))
                                {
                                    result = data;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses this assembly as the executing assembly, so its name and version decide the license
        /// file name and build date.
        /// </summary>
        internal static void Read(Assembly callingAssembly, EventHandler<LicenseEventArgs> handler)
        {
            Read(callingAssembly, Assembly.GetExecutingAssembly(), handler);
        }

        internal static void Read(Assembly callingAssembly, Assembly executingAssembly, EventHandler<LicenseEventArgs> handler)
        {
            Stream stream = null;

            AssemblyName info = executingAssembly.GetName();
            Version version = info.Version;

            string path = info.CodeBase;
            if (info.CodeBase.StartsWith("file:///", StringComparison.InvariantCultureIgnoreCase))
            {
                path = info.CodeBase.Substring("file:///".Length);
            }
            string licName = Path.GetFileNameWithoutExtension(path) + ".lic";  

            // load the license from the resources
            foreach (string resname in callingAssembly.GetManifestResourceNames())
            {
                if (resname.EndsWith(licName, StringComparison.InvariantCultureIgnoreCase))
                {
                    stream = callingAssembly.GetManifestResourceStream(resname);
                    break;
                }
            }

            if (stream == null)
            {
                foreach (string resname in executingAssembly.GetManifestResourceNames())
                {
                    if (resname.EndsWith(licName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        stream = executingAssembly.GetManifestResourceStream(resname);
                        break;
                    }
                }
            }

            // If no resource matches, a file is the last resort; when it is absent, the FileStream
            // constructor throws instead of reaching the invalid-license exception.
            if (stream == null)
            {
                string filename = Path.GetDirectoryName(path) + @"\" + licName;
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            }

            // Disposes the stream on every exit, whether by the early return or by a throw.
            using (stream)
            {
                byte[] temp = Read(stream, k, p);

                if (temp.Length > 0)
                {
                    using (MemoryStream ms = new MemoryStream(temp))
                    {
                        // Unicode encoding makes ReadString decode length-prefixed UTF-16 strings.
                        using (BinaryReader sr = new BinaryReader(ms, System.Text.Encoding.Unicode))
                        {
                            String b = sr.ReadString();

                            if (b.Equals(Prefix, StringComparison.InvariantCultureIgnoreCase))
                            {
                                Int32 count = sr.ReadInt32();

                                // Each entry is read field by field in a fixed order, so the
                                // reader stays aligned for the next entry even when this one is
                                // rejected.
                                while (count-- > 0)
                                {
                                    Int32 ProductId = sr.ReadInt32();      // 32bit 
                                    Int64 Issued = sr.ReadInt64();         // 64bit
                                    Int64 ValidAfter = sr.ReadInt64();     // 64bit
                                    Int64 Life = sr.ReadInt64();           // 64bit
                                    Int32 length = sr.ReadInt32();         // 32bit 
                                    var temp2 = sr.ReadBytes(length);
                                    Int32 TypeCode = sr.ReadInt32();

                                    string holder = sr.ReadString();
                                    string emailAddress = sr.ReadString();
                                    string key = sr.ReadString();

                                    DateTime VA = new DateTime(ValidAfter).Date;
                                    DateTime No = DateTime.Now;
                                    DateTime I = No.Date; // seconds have no relevance
                                    DateTime bvd = new DateTime(Issued).Date;
                                    // Derives a build date from the version. Example: Build 15 and
                                    // Revision 612 give 2000+15 = 2015, month 612/100 = 6 and day
                                    // 612%100 = 12, which is 12 June 2015. An impossible month or
                                    // day makes the constructor throw.
                                    DateTime dt = new DateTime(2000 + version.Build, version.Revision / 100, version.Revision % 100); // year, month and day

                                    TimeSpan ts = new TimeSpan(120, 00, 00, 00);

                                    // An entry passes when Life is at least 120 days, or when
                                    // today's date falls between ValidAfter's date and that date
                                    // plus Life.
                                    if (Life >= ts.Ticks || !(VA > I || I > VA.AddTicks(Life).Date))
                                    {
                                        // The handler decides per product id by setting Result;
                                        // with no handler, no entry can be accepted.
                                        if (handler != null)
                                        {
                                            LicenseEventArgs la = new LicenseEventArgs(ProductId);
                                            handler(null, la);
                                            // The issue date plus six months must reach the build
                                            // date. Example: issued 10 January 2015 gives 10 July
                                            // 2015, which is not before 12 June 2015, so the entry
                                            // is accepted.
                                            if (la.Result && (bvd).AddMonths(6) >= dt)
                                            {
                                                // valid license
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached when decryption, signature, prefix or every entry fails.
                throw new Exception(AssemblyResources.Lic_InvalidOrExpired);
            }
        }
    }

    /// <summary>
    /// Carries an entry's product id to the handler, which sets Result to accept it; Result starts
    /// false.
    /// </summary>
    internal class LicenseEventArgs : EventArgs
    {
        bool result;

        int productId = 0;

        public LicenseEventArgs(int productId)
        {
            this.productId = productId;
        }

        public bool Result
        {
            get { return result; }
            set { result = value; }
        }

        public int ProductId
        {
            get { return productId; }
            set { productId = value; }
        }
    }
}
