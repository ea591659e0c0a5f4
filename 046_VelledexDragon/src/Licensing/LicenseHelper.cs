namespace Velledex.Dragon.Licensing
{
    using System.Text;

    using Dordanor.License.Business;
    using Velledex.Dragon.Licensing.Interface;

    /// <summary>
    /// License helper class
    /// </summary>
    public class LicenseHelper
    {
        /// <summary>
        /// Converts a byte string to a License
        /// </summary>
        /// <param name="dataBytes">the byte string version of the license data</param>
        /// 
        /// <returns>
        /// An instance of the License class
        /// </returns>
        public static License GetLicense(byte[] dataBytes)
        {
            var license = new License();
            // The bytes are decoded as UTF-16 (Encoding.Unicode), whereas LicenseStorage writes
            // key files as UTF-8. The decoded text becomes the license Id.
            var id = Encoding.Unicode.GetString(dataBytes, 0, dataBytes.Length);
            // There is no length check here, and AppId keeps any leading zeros, unlike the file
            // path in LicenseStorage.
            var keyParts = LicenseKey.GetKeyData (id);
            license.Id = id;
            license.AppId = keyParts.AppId;
            license.SerialNumber = keyParts.SerialNumber;
            license.StartDate = keyParts.StartDate;
            license.DurationDays = keyParts.DurationDays;
            return license;
        }
    }
}
