/*
 * Lists what a content item depends on: other content by id and version, packages by id, and
 * hardware by id. Each one- and two-array constructor forwards to the three-array one with null
 * for the arrays it lacks, so a missing kind is null rather than an empty array.
 */
using System.Xml.Serialization;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
    public class ContentDependency
    {
        private ContentReference[] _contentReferences;
        private PackageReference[] _packageReferences;
        private HardwareReference[] _hardwareReferences;

        public ContentDependency()
        { }

        /// <summary>
        /// C# picks among these overloads by argument type. A bare null argument would be
        /// ambiguous, so pass a typed array or use the three-array form.
        /// </summary>
        public ContentDependency(ContentReference[] contentReferences) : this(contentReferences, null, null)
        {}
        public ContentDependency(PackageReference[] packageReferences) : this(null, packageReferences, null)
        {}
        public ContentDependency(HardwareReference[] hardwareReferences) : this(null, null, hardwareReferences)
        {}

        public ContentDependency(ContentReference[] contentReferences, PackageReference[] packageReferences) : this(contentReferences, packageReferences, null)
        {}
        public ContentDependency(ContentReference[] contentReferences, HardwareReference[] hardwareReferences) : this(contentReferences, null, hardwareReferences)
        { }
        public ContentDependency(PackageReference[] packageReferences, HardwareReference[] hardwareReferences) : this(null, packageReferences, hardwareReferences)
        { }

        public ContentDependency(ContentReference[] contentReferences, PackageReference[] packageReferences,
            HardwareReference[] hardwareReferences)
        {
            _contentReferences = contentReferences;
            _packageReferences = packageReferences;
            _hardwareReferences = hardwareReferences;
        }

        /// <summary>
        /// XmlElement on an array writes each entry as a repeated sibling element with the given
        /// name and no wrapping element; a null array writes nothing.
        /// </summary>
        [XmlElement("ContentReference")]
        public virtual ContentReference[] ContentReferences
        {
            get { return _contentReferences; }
            set { _contentReferences = value; }
        }

        [XmlElement("PackageReference")]
        public virtual PackageReference[] PackageReferences
        {
            get { return _packageReferences; }
            set { _packageReferences = value; }
        }

        [XmlElement("HardwareReference")]
        public virtual HardwareReference[] HardwareReferences
        {
            get { return _hardwareReferences; }
            set { _hardwareReferences = value; }
        }
    }
}
