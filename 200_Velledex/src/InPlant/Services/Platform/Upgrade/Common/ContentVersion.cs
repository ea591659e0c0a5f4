using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// The four-part version of a content, compared part by part from major to revision.
    /// </summary>
    [Serializable]
    public class ContentVersion : IComparable<ContentVersion>
    {
        public ContentVersion()
        {
        }

        public ContentVersion(int major, int minor, int build, int revision)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }

        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }

        public int Revision { get; set; }

        /// <summary>
        /// A null version counts as lower than any version.
        /// </summary>
        public int CompareTo(ContentVersion other)
        {
            if (other == null)
            {
                return 1;
            }

            int result = Major.CompareTo(other.Major);
            if (result == 0)
            {
                result = Minor.CompareTo(other.Minor);
            }
            if (result == 0)
            {
                result = Build.CompareTo(other.Build);
            }
            if (result == 0)
            {
                result = Revision.CompareTo(other.Revision);
            }
            return result;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", Major, Minor, Build, Revision);
        }
    }
}
