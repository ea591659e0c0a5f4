namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    using System.IO;

    /// <summary>
    /// Some common constant members.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The manifest file name
        /// </summary>
        public const string ManifestFileName = "manifest.xml";

        /// <summary>
        /// The content extension
        /// </summary>
        public const string ContentExtension = ".cipkg";

        /// <summary>
        /// The reader directory
        /// </summary>
        public const string ReaderDirectory = "ReadCms";

        /// <summary>
        /// The certifier directory
        /// </summary>
        public const string CertifierDirectory = "CertificateCms";

        /// <summary>
        /// The writer directory
        /// </summary>
        public const string WriterDirectory = "WriteCms";

        /// <summary>
        /// The contents zip directory
        /// </summary>
        public const string ContentsZipDirectory = "Contents";

        /// <summary>
        /// The content manifest name
        /// </summary>
        public const string ContentManifestName = "cipkgmanifest.xml";

        /// <summary>
        /// The certificate extension name
        /// </summary>
        public const string CertificateExtensionName = ".cmspkgCertificate";

        /// <summary>
        /// The package extension
        /// </summary>
        public const string PackageExtension = ".cmspkg";

        /// <summary>
        /// The invalid path
        /// </summary>
        public const string InvalidPath = "Invalid Path";

        /// <summary>
        /// The invalid content location
        /// </summary>
        public const string InvalidContentLocation = "Invalid Content Location";

        /// <summary>
        /// The null or empty package name
        /// </summary>
        public const string NullorEmptyPackageName = "Null or Empty Package Name";

        /// <summary>
        /// The invalid certificate location
        /// </summary>
        public const string InvalidCertificateLocation = "Null or Empty Certificate Location";

        /// <summary>
        /// The null or empty package version
        /// </summary>
        public const string NullorEmptyPackageVersion = "Null or Empty Package Version";

        /// <summary>
        /// The null or empty content name
        /// </summary>
        public const string NullorEmptyContentName = "Null or Empty Content Name";

        /// <summary>
        /// The null or empty content location
        /// </summary>
        public const string NullorEmptyContentLocation = "Null orEmpty Content Location";

        /// <summary>
        /// The null or empty content version
        /// </summary>
        public const string NullorEmptyContentVersion = "Null orEmpty ContentVersion";

        /// <summary>
        /// The null or empty company name
        /// </summary>
        public const string NullorEmptyCompanyName = "Null or Empty Company Name";

        /// <summary>
        /// The null or empty contact name
        /// </summary>
        public const string NullorEmptyContactName = "Null or Empty Contact Name";

        /// <summary>
        /// The invalid source path
        /// </summary>
        public const string InvalidSourcePath = "Invalid Source Path";

        /// <summary>
        /// The invalid destination path
        /// </summary>
        public const string InvalidDestinationPath = "Invalid Destination Path";

        /// <summary>
        /// The invalid zip name
        /// </summary>
        public const string InvalidZipName = "Invalid Zip Name";

        /// <summary>
        /// The incorrect manifest format
        /// </summary>
        public const string IncorrectManifestFormat = "Incorrect Manifest Format";

        #region Manifest section

        /// <summary>
        /// The company section
        /// </summary>
        public const string CompanySection = "CmsPackageCompanyInformation";

        /// <summary>
        /// The contact1 section
        /// </summary>
        public const string Contact1Section = "CmsPackageContact1Information";

        /// <summary>
        /// The contact2 section
        /// </summary>
        public const string Contact2Section = "CmsPackageContact2Information";

        /// <summary>
        /// The address primary
        /// </summary>
        public const string AddressPrimary = "AddressPrimary";

        /// <summary>
        /// The address secondary
        /// </summary>
        public const string AddressSecondary = "AddressSecondary";

        /// <summary>
        /// The city
        /// </summary>
        public const string City = "City";

        /// <summary>
        /// The country
        /// </summary>
        public const string Country = "Country";

        /// <summary>
        /// The name
        /// </summary>
        public const string Name = "Name";

        /// <summary>
        /// The postal code
        /// </summary>
        public const string PostalCode = "PostalCode";

        /// <summary>
        /// The state province
        /// </summary>
        public const string StateProvince = "StateProvince";

        /// <summary>
        /// The academic title
        /// </summary>
        public const string AcademicTitle = "AcademicTitle";

        /// <summary>
        /// The email
        /// </summary>
        public const string Email = "Email";

        /// <summary>
        /// The first name
        /// </summary>
        public const string FirstName = "FirstName";

        /// <summary>
        /// The last name
        /// </summary>
        public const string LastName = "LastName";

        /// <summary>
        /// The middle initial
        /// </summary>
        public const string MiddleInitial = "MiddleInitial";

        /// <summary>
        /// The personal title
        /// </summary>
        public const string PersonalTitle = "PersonalTitle";

        /// <summary>
        /// The phone primary
        /// </summary>
        public const string PhonePrimary = "PhonePrimary";

        /// <summary>
        /// The phone secondary
        /// </summary>
        public const string PhoneSecondary = "PhoneSecondary";

        /// <summary>
        /// The path directory separator
        /// </summary>
        public static char PathDirectorySeparator = Path.DirectorySeparatorChar;

        #endregion
    }
}
