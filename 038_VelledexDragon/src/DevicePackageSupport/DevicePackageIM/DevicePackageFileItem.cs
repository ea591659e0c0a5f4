namespace Velledex.Dragon.DevicePackageSupport.DevicePackageIM
{
    #region Using

 

    #endregion

    /// <summary>
    ///     Class DevicePackageFileItem.
    /// </summary>
    public class DevicePackageFileItem
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DevicePackageFileItem" /> class.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="fileItemSourcePath">The file item source path.</param>
        public DevicePackageFileItem(string filename, string fileItemSourcePath)
        {
            // No null check is made on either value, and the parameterless constructor leaves both
            // null, so callers must not assume a name or a source path is present.
            Filename = filename;
            FileItemSourcePath = fileItemSourcePath;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DevicePackageFileItem" /> class.
        /// </summary>
        public DevicePackageFileItem()
        {
        }

        /// <summary>
        ///     Gets or sets the filename.
        /// </summary>
        /// <value>The filename.</value>
        public string Filename { get; set; }

        /// <summary>
        ///     Gets or sets the file item source path.
        /// </summary>
        /// <value>The file item source path.</value>
        public string FileItemSourcePath { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // A null Filename prints as an empty string rather than throwing.
            return string.Format("DEVICE PKG FILE: {0}", Filename);
        }
    }
}
