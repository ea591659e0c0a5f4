/*
 * Points to another content item by id and version, both written as XML attributes on the
 * reference element; either may be null.
 */
using System;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class ContentReference
    {
        private string _id;
        private string _version;

        public ContentReference()
        { }
        /// <summary>
        /// Stores both strings as given, with no format check on the version.
        /// </summary>
        public ContentReference(string id, string version)
        {
            _id = id;
            _version = version;
        }

        [XmlAttribute]
        public virtual string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [XmlAttribute]
        public virtual string Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }
}
