/*
 * Names one package by id, written as an XML attribute; the parameterless constructor, which
 * XmlSerializer needs, leaves the id null.
 */
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class PackageReference
    {
        private string _id;

        public PackageReference()
        { }
        public PackageReference(string id)
        {
            _id = id;
        }

        [XmlAttribute]
        public virtual string Id
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
