namespace Velledex.Dragon.DevicePackageSupport.DevicePackageIM
{
    #region Using

  

    #endregion

    /// <summary>
    ///     Class DevicePackageCertificate.
    /// </summary>
    public class DevicePackageCertificate
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DevicePackageCertificate" /> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="filePath">The file path.</param>
        public DevicePackageCertificate(string filename, string filePath)
        {
            // Neither argument is checked, so either may be null; ToString then prints an empty
            // name.
            Filename = filename;
            FilePath = filePath;
        }

        /// <summary>
        ///     Gets or sets the filename.
        /// </summary>
        /// <value>The filename.</value>
        public string Filename { get; set; }

        /// <summary>
        ///     Gets or sets the file path.
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Only the file name is shown; FilePath is left out of the text.
            return string.Format("DEVICE PKG CERTIFICATE: {0}", Filename);
        }
    }
}
