/*
 * Bundles the company, primary and secondary author records of a content item. The three-argument
 * constructor stores the references passed in, and the parameterless one leaves all three null for
 * XML deserialization or later assignment through the setters.
 */
namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class AuthorInformation
    {
        private CompanyInformation _companyInformation;
        private PrimaryInformation _primaryInformation;
        private SecondaryInformation _secondaryInformation;

        public AuthorInformation()
        { }

        /// <summary>
        /// Stores the references, not copies, so later edits to the passed objects show through
        /// this instance.
        /// </summary>
        public AuthorInformation(CompanyInformation companyInformation, PrimaryInformation primaryInformation, SecondaryInformation secondaryInformation)
        {
            _companyInformation = companyInformation;
            _primaryInformation = primaryInformation;
            _secondaryInformation = secondaryInformation;
        }

        public virtual CompanyInformation CompanyInformation
        {
            get { return _companyInformation; }
            set { _companyInformation = value; }
        }

        public virtual PrimaryInformation PrimaryInformation
        {
            get { return _primaryInformation; }
            set { _primaryInformation = value; }
        }

        public virtual SecondaryInformation SecondaryInformation
        {
            get { return _secondaryInformation; }
            set { _secondaryInformation = value; }
        }
    }
}
