using System;



namespace Velledex.Dragon.DevicePackageSupport.DevicePackageIM
{
    #region Using

 

    #endregion

    /// <summary>
    /// Class DevicePackage.
    /// </summary>
    public class DevicePackage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePackage"/> class.
        /// </summary>
        /// <param name="packageManifest">The package manifest.</param>
        /// <param name="packageCertificate">The package certificate.</param>
        /// <param name="packageFileItems">The package file items.</param>
        /// <exception cref="System.ArgumentNullException">
        /// packageManifest
        /// or
        /// packageCertificate
        /// or
        /// packageFileItems
        /// </exception>
        public DevicePackage(DevicePackageManifest packageManifest, DevicePackageCertificate packageCertificate,
            DevicePackageFileItems packageFileItems)
        {
            // All three parts are required, so a built package always holds a manifest, a
            // certificate and a file set; the setters are private, so these references cannot be
            // replaced afterwards.
            if (packageManifest == null)
                throw new ArgumentNullException("packageManifest");
            if (packageCertificate == null)
                throw new ArgumentNullException("packageCertificate");
            if (packageFileItems == null)
                throw new ArgumentNullException("packageFileItems");

            PackageManifest = packageManifest;
            PackageCertificate = packageCertificate;
            PackageFileItems = packageFileItems;
        }

        /// <summary>
        /// Gets the package manifest.
        /// </summary>
        /// <value>The package manifest.</value>
        public DevicePackageManifest PackageManifest { get; private set; }

        /// <summary>
        /// Gets the package certificate.
        /// </summary>
        /// <value>The package certificate.</value>
        public DevicePackageCertificate PackageCertificate { get; private set; }

        /// <summary>
        /// Gets the package file items.
        /// </summary>
        /// <value>The package file items.</value>
        public DevicePackageFileItems PackageFileItems { get; private set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // The doubled braces print literal braces around each part's own ToString, for example
            // "DEVICE PKG: {DEVICE PKG MANIFEST: X} - {...} - {...}".
            return string.Format("DEVICE PKG: {{{0}}} - {{{1}}} - {{{2}}}",
                PackageManifest, PackageCertificate, PackageFileItems);
        }
    }
}
