/*
 * Identifies a package by file name, id and version: three strings stored without checks, all null
 * after the parameterless constructor.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using System;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase
{
    public class PackageInformation
    {
        private string _packageFileName;
        private string _packageId;
        private string _version;

        public PackageInformation()
        { }
        /// <summary>
        /// Parameter order is file name, id, version; all three are strings, so swapping id and
        /// file name compiles but stores them in the wrong fields.
        /// </summary>
        public PackageInformation(string packageFileName, string packageId, string version)
        {
            _packageFileName = packageFileName;
            _packageId = packageId;
            _version = version;
        }

        public virtual string PackageFileName
        {
            get { return _packageFileName; }
            set { _packageFileName = value; }
        }

        public virtual string PackageId
        {
            get { return _packageId; }
            set { _packageId = value; }
        }

        public virtual string Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }
}
