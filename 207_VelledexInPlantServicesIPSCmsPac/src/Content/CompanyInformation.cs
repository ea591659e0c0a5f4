/*
 * Holds a company's name and postal address as seven string fields, each readable and writable
 * without validation; every field is null until set.
 */
namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class CompanyInformation
    {
        private string _addressPrimary;
        private string _addressSecondary;
        private string _city;
        private string _country;
        private string _name;
        private string _postalCode;
        private string _stateProvince;

        public CompanyInformation()
        { }
        /// <summary>
        /// Arguments come with the address lines first and the name fifth, so positional callers
        /// must match this order exactly; all seven are strings, so a swapped pair still compiles.
        /// </summary>
        public CompanyInformation(string addressPrimary, string addressSecondary, string city,
            string country, string name, string postalCode, string stateProvince)
        {
            _addressPrimary = addressPrimary;
            _addressSecondary = addressSecondary;
            _city = city;
            _country = country;
            _name = name;
            _postalCode = postalCode;
            _stateProvince = stateProvince;
        }

        /// <summary>
        /// When serialized with XmlSerializer, properties without XML attributes, such as these,
        /// become child elements named after the property.
        /// </summary>
        public virtual string AddressPrimary
        {
            get { return _addressPrimary; }
            set { _addressPrimary = value; }
        }

        public virtual string AddressSecondary
        {
            get { return _addressSecondary; }
            set { _addressSecondary = value; }
        }

        public virtual string City
        {
            get { return _city; }
            set { _city = value; }
        }

        public virtual string Country
        {
            get { return _country; }
            set { _country = value; }
        }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public virtual string PostalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; }
        }

        public virtual string StateProvince
        {
            get { return _stateProvince; }
            set { _stateProvince = value; }
        }
    }
}
