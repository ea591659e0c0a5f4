/*
 * Holds a second contact person's name, titles, email and two phone numbers as eight unvalidated
 * strings, all null until set. Its members match PrimaryInformation one for one, yet the two types
 * share no base class or interface, so code handling both must treat them separately.
 */
namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class SecondaryInformation
    {
        private string _academicTitle;
        private string _email;
        private string _firstName;
        private string _lastName;
        private string _middleInitial;
        private string _personalTitle;
        private string _phonePrimary;
        private string _phoneSecondary;

        public SecondaryInformation()
        { }
        /// <summary>
        /// Takes first, middle and last name, then personal title, academic title, email and the
        /// two phones. This order differs from the field order, and since all are strings a swapped
        /// pair still compiles.
        /// </summary>
        public SecondaryInformation(string firstName, string middleInitial, string lastName,
            string personalTitle, string academicTitle, string email, string phonePrimary, string phoneSecondary)
        {
            _firstName = firstName;
            _middleInitial = middleInitial;
            _lastName = lastName;
            _personalTitle = personalTitle;
            _academicTitle = academicTitle;
            _email = email;
            _phonePrimary = phonePrimary;
            _phoneSecondary = phoneSecondary;
        }

        public virtual string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        /// <summary>
        /// Nothing limits MiddleInitial to one character.
        /// </summary>
        public virtual string MiddleInitial
        {
            get { return _middleInitial; }
            set { _middleInitial = value; }
        }

        public virtual string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        public virtual string PersonalTitle
        {
            get { return _personalTitle; }
            set { _personalTitle = value; }
        }

        public virtual string AcademicTitle
        {
            get { return _academicTitle; }
            set { _academicTitle = value; }
        }

        /// <summary>
        /// Email and phones are stored as given, without format checks.
        /// </summary>
        public virtual string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public virtual string PhonePrimary
        {
            get { return _phonePrimary; }
            set { _phonePrimary = value; }
        }

        public virtual string PhoneSecondary
        {
            get { return _phoneSecondary; }
            set { _phoneSecondary = value; }
        }
    }
}
