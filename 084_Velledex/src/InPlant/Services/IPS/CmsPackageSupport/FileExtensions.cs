namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    using System.IO;

    /// <summary>
    /// File extensions.
    /// </summary>
    internal class FileExtensions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileExtensions"/> class.
        /// </summary>
        public FileExtensions()
        {
        }
    }
}
