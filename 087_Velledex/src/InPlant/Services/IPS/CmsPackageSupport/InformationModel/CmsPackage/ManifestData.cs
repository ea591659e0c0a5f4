using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage
{
    /// <summary>
    /// Dependencies and contacts of a single-content package.
    /// </summary>
    public class ManifestData
    {
        public PackageDependencies PackageDependencies { get; set; }

        public ContactInformation ContactInformation { get; set; }
    }

    public class PackageDependencies
    {
        public List<PackageReference> PackageReferences { get; set; }
    }

    public class PackageReference
    {
        public PackageReference()
        {
        }

        public PackageReference(string referenceName, string referenceVersion)
        {
            ReferenceName = referenceName;
            ReferenceVersion = referenceVersion;
        }

        public string ReferenceName { get; set; }

        public string ReferenceVersion { get; set; }
    }

    /// <summary>
    /// ContactDetailsList holds the primary contact at index 0 and the secondary one at index 1.
    /// </summary>
    public class ContactInformation
    {
        public CompanyInformation CompanyInformation { get; set; }

        public List<ContactDetails> ContactDetailsList { get; set; }
    }

    public class CompanyInformation
    {
        public string Name { get; set; }

        public string AddressPrimary { get; set; }

        public string AddressSecondary { get; set; }

        public string City { get; set; }

        public string StateProvince { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }
    }

    public class ContactDetails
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
}
