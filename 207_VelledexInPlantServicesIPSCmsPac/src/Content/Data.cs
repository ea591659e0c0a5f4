/*
 * One key/value entry with an optional detail; all three are serialized as XML attributes of the
 * same element.
 */
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class Data
    {
        private string _detail;
        private string _key;
        private string _value;

        public Data()
        {}
        /// <summary>
        /// Detail defaults to null, so new Data(k, v) gives an entry without a detail;
        /// XmlSerializer leaves null attributes out of the output.
        /// </summary>
        public Data(string key, string value, string detail = null)
        {
            _key = key;
            _value = value;
            _detail = detail;
        }

        [XmlAttribute]
        public virtual string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        [XmlAttribute]
        public virtual string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        [XmlAttribute]
        public virtual string Detail
        {
            get { return _detail; }
            set { _detail = value; }
        }
    }
}
