/*
 * Tags a content item with its type and a list of key/value items. The type is written as the XML
 * attribute Type, and each entry of Items as a repeated Item element. The one-argument constructor
 * leaves Items null.
 */
using System;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class ContentTypeDetail
    {
        private ContentType _contentType;
        private Data[] _items;

        public ContentTypeDetail()
        { }
        public ContentTypeDetail(ContentType contentType) : this(contentType, null)
        { }

        public ContentTypeDetail(ContentType contentType, Data[] items)
        {
            _contentType = contentType;
            _items = items;
        }

        [XmlElement("Item")]
        public virtual Data[] Items
        {
            get { return _items; }
            set { _items = value; }
        }

        [XmlAttribute("Type")]
        public virtual ContentType ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }
    }
}
