namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    using System.IO;

    /// <summary>
    /// Hands out fresh working folders, so that writers working at the same time never share one.
    /// </summary>
    public static class SafePathCache
    {
        /// <summary>
        /// Creates and returns a new uniquely named folder below the path joined from the parts.
        /// </summary>
        public static string CreateSafePathCache(string[] pathParts)
        {
            var directoryName = Path.Combine(Path.Combine(pathParts), Path.GetRandomFileName());
            directoryName.DirectoryCreateIfMissing();
            return directoryName;
        }
    }
}
