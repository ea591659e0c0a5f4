using System.Collections.Generic;

namespace Velledex.InPlant.Common.UserManager
{
    /// <summary>
    /// Stores and reads the DORDANOR credential saved for a Windows user.
    /// </summary>
    public interface IUserManager
    {
        DordanorCredential GetCredential(string windowsUserName = null);

        List<DordanorCredential> GetAllCredentials();

        string GetCurrentWindowsUsername();

        void SaveCredential(DordanorCredential dordanorCredential, string windowsUserName = null);
    }
}
