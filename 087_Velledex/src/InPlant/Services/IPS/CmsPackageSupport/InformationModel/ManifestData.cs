using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel
{
    /// <summary>
    /// The manifest.xml of the single-content (.cipkg) package format, as written by the Writer and
    /// read back by the CipkgHandler. Every value is held as text.
    /// </summary>
    public class ManifestData
    {
        public string PackageId { get; set; }

        public string PackageName { get; set; }

        public string PackageVersion { get; set; }

        public string PackageType { get; set; }

        public ManifestDataContentInformation ContentInformation { get; set; }

        [XmlArrayItem("PackageReference", IsNullable = false)]
        public ManifestDataPackageDependenciesPackageReference[] PackageDependencies { get; set; }

        public ManifestDataContactInformation ContactInformation { get; set; }

        public ManifestDataSoftwareInformation SoftwareInformation { get; set; }
    }

    public class ManifestDataContentInformation
    {
        public string ContentId { get; set; }

        public string AppId { get; set; }

        public string PartNumber { get; set; }

        public string ContentName { get; set; }

        public string ContentVersion { get; set; }

        public string ContentDescription { get; set; }

        public string CreationDate { get; set; }

        public string ContentType { get; set; }

        public string IsContentTargeted { get; set; }

        public string IsCore { get; set; }
    }

    public class ManifestDataPackageDependenciesPackageReference
    {
        public string ReferenceName { get; set; }

        public string ReferenceVersion { get; set; }
    }

    public class ManifestDataContactInformation
    {
        public ManifestDataContactInformationCompanyInformation CompanyInformation { get; set; }

        public ManifestDataContactInformationPrimaryInformation PrimaryInformation { get; set; }

        public ManifestDataContactInformationSecondaryInformation SecondaryInformation { get; set; }
    }

    public class ManifestDataContactInformationCompanyInformation
    {
        public string Name { get; set; }

        public string AddressPrimary { get; set; }

        public string AddressSecondary { get; set; }

        public string City { get; set; }

        public string StateProvince { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }
    }

    public class ManifestDataContactInformationPrimaryInformation
    {
        public string FirstName { get; set; }

        public string MiddleInitial { get; set; }

        public string LastName { get; set; }

        public string PersonalTitle { get; set; }

        public string AcademicTitle { get; set; }

        public string Email { get; set; }

        public string PhonePrimary { get; set; }

        public string PhoneSecondary { get; set; }
    }

    public class ManifestDataContactInformationSecondaryInformation : ManifestDataContactInformationPrimaryInformation
    {
    }

    /// <summary>
    /// Extra software files that go into the inner .cipkg beside the content's own files.
    /// </summary>
    public class ManifestDataSoftwareInformation
    {
        [XmlArrayItem("FilePath")]
        public string[] CmsSoftwareFilePaths { get; set; }
    }
}
