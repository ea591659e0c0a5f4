// Stand-in for OpenNETCF.Security.Cryptography.Rfc2898DeriveBytes of the OpenNETCF library (the
// PBKDF2 key derivation the Compact Framework lacks). It hands on to the framework's
// System.Security.Cryptography.Rfc2898DeriveBytes, which derives the same bytes.
namespace OpenNETCF.Security.Cryptography
{
    public class Rfc2898DeriveBytes : System.Security.Cryptography.Rfc2898DeriveBytes
    {
        public Rfc2898DeriveBytes(string password, byte[] salt, int iterations)
            : base(password, salt, iterations)
        {
        }
    }
}
