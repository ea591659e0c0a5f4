/*
 * Pairs a username with a SecureString password; the parameterless constructor plus setters let
 * callers fill both values later.
 */
using System.Security;

namespace Velledex.InPlant.Common.UserManager
{
    public class DordanorCredential
    {
        public DordanorCredential(string username, SecureString password)
        {
            Username = username;
            Password = password;
        }

        public DordanorCredential()
        {
        }

        public string Username { get; set; }

        public SecureString Password { get; set; }
    }
}
