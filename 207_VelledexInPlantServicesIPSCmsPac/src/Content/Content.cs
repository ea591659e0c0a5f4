/*
 * Describes one content item of a package: identity, version, file details, install behaviour and
 * links to its author, dependency and type details. The shorter constructors chain to the
 * fifteen-argument one, which only stores its arguments. Omitted object parts and strings become
 * null, InstallType becomes None and both flags become false. Several properties are XmlIgnore and
 * exist only in memory, while the rest form the serialized item.
 */
using System;
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class Content
    {
        private AuthorInformation _authorInformation;
        private ContentDependency _contentDependency;
        private ContentTypeDetail _contentTypeDetail;

        private string _appId;
        /// <summary>
        /// No constructor sets the creation date; it stays null until assigned through
        /// CreationDate.
        /// </summary>
        private string _creationDate;
        private string _description;
        private string _fileName;
        private string _id;
        private InstallType _installType;
        private bool _isCore;
        private bool _isUpdate;
        private string _location;
        private string[] _otherFileLocations;
        private string _partNumber;
        private string _publisher;
        private string _version;

        public Content()
        { }
        /// <summary>
        /// Fills only the three object parts. For example, new Content(author, dependency, detail)
        /// yields null AppId and Version, InstallType.None, IsCore false and IsUpdate false.
        /// </summary>
        public Content(AuthorInformation authorInformation, ContentDependency contentDependency,
            ContentTypeDetail contentTypeDetail) : this(authorInformation, contentDependency,
            contentTypeDetail, null, null, null, null, null, InstallType.None, false, false, null, null, null, null)
        { }

        /// <summary>
        /// Fills only the scalar fields and leaves AuthorInformation, ContentDependency and
        /// ContentTypeDetail null, so callers reading those must check for null.
        /// </summary>
        public Content(string appId, string description, string fileName, string id, string location,
            InstallType installType, bool isCore, bool isUpdate, string[] otherFileLocations, string partNumber,
            string publisher, string version) : this(null, null, null, appId, description, fileName, id, location,
            installType, isCore, isUpdate, otherFileLocations, partNumber, publisher, version)
        { }
        /// <summary>
        /// Parameter order is not the field order: description comes before fileName, id and
        /// location, and the two bools follow installType, so positional calls must follow this
        /// list.
        /// </summary>
        public Content(AuthorInformation authorInformation, ContentDependency contentDependency,
            ContentTypeDetail contentTypeDetail, string appId, string description, string fileName,
            string id, string location, InstallType installType, bool isCore, bool isUpdate,
            string[] otherFileLocations, string partNumber, string publisher, string version)
        {
            _authorInformation = authorInformation;
            _contentDependency = contentDependency;
            _contentTypeDetail = contentTypeDetail;

            _appId = appId;
            _description = description;
            _fileName = fileName;
            _id = id;
            _location = location;
            _installType = installType;
            _isCore = isCore;
            _isUpdate = isUpdate;
            _otherFileLocations = otherFileLocations;
            _partNumber = partNumber;
            _publisher = publisher;
            _version = version;
         }

        public virtual AuthorInformation AuthorInformation
        {
            get { return _authorInformation; }
            set { _authorInformation = value; }
        }

        public virtual ContentDependency ContentDependency
        {
            get { return _contentDependency; }
            set { _contentDependency = value; }
        }

        public virtual ContentTypeDetail ContentTypeDetail
        {
            get { return _contentTypeDetail; }
            set { _contentTypeDetail = value; }
        }

        public virtual string AppId
        {
            get { return _appId; }
            set { _appId = value; }
        }

        public virtual string CreationDate
        {
            get { return _creationDate; }
            set { _creationDate = value; }
        }

        public virtual string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public virtual string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public virtual string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Location is excluded from XML, so after deserialization it is null unless set from
        /// outside.
        /// </summary>
        [XmlIgnore]
        public virtual string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// None is the zero value of the enum, so it is the default for new instances and the value
        /// the three-object constructor passes.
        /// </summary>
        public virtual InstallType InstallType
        {
            get { return _installType; }
            set { _installType = value; }
        }

        public virtual bool IsCore
        {
            get { return _isCore; }
            set { _isCore = value; }
        }

        public virtual bool IsUpdate
        {
            get { return _isUpdate; }
            set { _isUpdate = value; }
        }

        /// <summary>
        /// Like Location, the other file locations are not serialized; the array is stored by
        /// reference.
        /// </summary>
        [XmlIgnore]
        public virtual string[] OtherFileLocations
        {
            get { return _otherFileLocations; }
            set { _otherFileLocations = value; }
        }

        public virtual string PartNumber
        {
            get { return _partNumber; }
            set { _partNumber = value; }
        }

        public virtual string Publisher
        {
            get { return _publisher; }
            set { _publisher = value; }
        }

        public virtual string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// DownloadedDateTime and FileSize are also XmlIgnore and hold runtime values only;
        /// FileSize defaults to zero.
        /// </summary>
        [XmlIgnore]
        public virtual string DownloadedDateTime { get; set; }

        [XmlIgnore]
        public virtual long FileSize { get; set; }

        /// <summary>
        /// ContentStatus is serialized as a plain integer and defaults to zero; no meaning for its
        /// values is defined here.
        /// </summary>
        public virtual int ContentStatus { get; set; }
    }
}
