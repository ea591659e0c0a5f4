/*
 * Holds a certificate's file name and location as plain settable strings; both stay null unless
 * set through the two-argument constructor or the setters.
 */
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase
{
    public class Certificate
    {
        private string _fileName;
        private string _location;

        public Certificate()
        { }
        public Certificate(string fileName, string location)
        {
            _fileName = fileName;
            _location = location;
        }

        public virtual string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Marked XmlIgnore, so XML output keeps only FileName.
        /// </summary>
        [XmlIgnore]
        public virtual string Location
        {
            get { return _location; }
            set { _location = value; }
        }
    }
}
