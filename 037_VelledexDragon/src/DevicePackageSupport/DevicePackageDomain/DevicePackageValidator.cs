using System.IO;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageDomain
{


    /// <summary>
    /// Only the first line of the certificate file is compared, using exact case-sensitive
    /// equality. A missing file or an empty file returns false, and the path is joined with a
    /// backslash.
    /// </summary>
    public class DevicePackageValidator
    {
        /// <summary>
        /// Checks whether the package is Velledex certified.
        /// </summary>
        /// <param name="certificate">The manufacturer certificate.</param>
        /// <returns><c>true</c> if the package is Velledex certified, <c>false</c> otherwise.</returns>
        public static bool PackageIsVelledexCertified(DevicePackageCertificate certificate)
        {
            var velledexCertificateSignature = string.Empty;
            var fullCertPath = string.Format(@"{0}\{1}", certificate.FilePath, certificate.Filename);
            if (File.Exists(fullCertPath))
            {
                TextReader tr = new StreamReader(fullCertPath);
                using (tr)
                {
                    velledexCertificateSignature = tr.ReadLine();
                }
            }
            return (velledexCertificateSignature == "DevicePackageVelledexCertified");
        }
    }
}
