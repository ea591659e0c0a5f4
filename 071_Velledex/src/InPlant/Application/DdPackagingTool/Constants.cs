/*
 * Field keys for package, content, company and contact data sit here, each with a value equal to
 * its name, next to the two package file extensions and a helper that turns an
 * underscore-separated device name into a CMS package name. Small static classes after it give
 * fixed display names for dictionaries, protocols, number formats and standard manufacturers. The
 * only logic is GetDeviceCmsPackageName, which adds a fixed "1" segment depending on how many
 * fragments the name splits into.
 */
using System.Linq;
using Velledex.InPlant.Application;
namespace Velledex.InPlant.Application.DdPackagingTool
{
    public static class Constants
    {
        //package
        public const string PackageDirectory = "PackageDirectory";
        public const string PackageId = "PackageId";
        public const string PackageName = "PackageName";
        public const string PackageVersion = "PackageVersion";
        public const string PackageType = "PackageType";
        public const string PartNumber = "PartNumber";
        

        //content
        public const string ContentId = "ContentId";
        public const string ContentName = "ContentName";
        public const string ContentDescription = "ContentDescription";
        public const string ContentVersion = "ContentVersion";
        public const string ContentType = "ContentType";
        public const string IsContentTargeted = "IsContentTargeted";
        public const string IsCore = "IsCore";
        public const string IsUpdate = "IsUpdate";

        public const string CompanyName = "CompanyName";
        public const string CompanyCity = "CompanyCity";
        public const string CompanyAddressPrimary = "CompanyAddressPrimary";
        public const string CompanyAddressSecondary = "CompanyAddressSecondary";
        public const string CompanyStateProvince = "CompanyStateProvince";
        public const string CompanyPostalCode = "CompanyPostalCode";
        public const string CompanyCountry = "CompanyCountry";

        /// <summary>
        /// The primary and secondary contact keys use the same eight fields and differ only in
        /// their prefix.
        /// </summary>
        public const string PrimaryFirstName = "PrimaryFirstName";
        public const string PrimaryMiddleInitial = "PrimaryMiddleInitial";
        public const string PrimaryLastName = "PrimaryLastName";
        public const string PrimaryPersonalTitle = "PrimaryPersonalTitle";
        public const string PrimaryAcademicTitle = "PrimaryAcademicTitle";
        public const string PrimaryEmail = "PrimaryEmail";
        public const string PrimaryPhonePrimary = "PrimaryPhonePrimary";
        public const string PrimaryPhoneSecondary = "PrimaryPhoneSecondary";

        public const string SecondaryFirstName = "SecondaryFirstName";
        public const string SecondaryMiddleInitial = "SecondaryMiddleInitial";
        public const string SecondaryLastName = "SecondaryLastName";
        public const string SecondaryPersonalTitle = "SecondaryPersonalTitle";
        public const string SecondaryAcademicTitle = "SecondaryAcademicTitle";
        public const string SecondaryEmail = "SecondaryEmail";
        public const string SecondaryPhonePrimary = "SecondaryPhonePrimary";
        public const string SecondaryPhoneSecondary = "SecondaryPhoneSecondary";

        /// <summary>
        /// Both extensions include the leading dot, so they can be appended straight to a file name
        /// or compared with the result of Path.GetExtension.
        /// </summary>
        public const string DdPackageExtension = ".ddpkg";
        public const string CmsPackageExtension = ".cmspkg";

        /// <summary>
        /// For five fragments a "1" is put before the last one, so "A_B_C_D_E" becomes
        /// "A_B_C_D_1_E". For two fragments "_1_0" is appended, so "A_B" becomes "A_B_1_0". Any
        /// other count, including one fragment when there is no underscore, returns the input
        /// unchanged, and a null deviceName throws at Split.
        /// </summary>
        public static string GetDeviceCmsPackageName(string deviceName)
        {
            // Empty segments count as fragments: "A__B" splits into three and is returned as is.
            var fragments = deviceName.Split('_');

            if (fragments.Count() == 5)
            {
                return string.Format(
                    "{0}_{1}_{2}_{3}_1_{4}",
                    fragments[0],
                    fragments[1],
                    fragments[2],
                    fragments[3],
                    fragments[4]);
            }

            if (fragments.Count() == 2)
            {
                return string.Format(
                    "{0}_{1}_1_0",
                    fragments[0],
                    fragments[1]);
            }

            return deviceName;
        }
    }

    /// <summary>
    /// These are static properties rather than consts, so their values cannot be used as attribute
    /// arguments or switch case labels.
    /// </summary>
    public static class DictionaryDeviceNames
    {
        public static string Standard => "Standard Dictionary";
        public static string Manufacturer => "Manufacturer Dictionary";
    }

    public static class ProtocolNames
    {
        public static string Hart => "HART";
        public static string FF => "FoundationFieldbus";
    }

    public static class NumberFormat
    {
        public static string Hexadecimal => "Hexadecimal";
        public static string Decimal => "Decimal";
    }

    /// <summary>
    /// Hart matches ProtocolNames.Hart, but FF does not: the protocol name and the manufacturer
    /// name for the same abbreviation are different strings.
    /// </summary>
    public static class StandardManufacturerNames
    {
        public static string Hart => "HART";
        public static string FF => "Fieldbus Foundation";
    }
}
