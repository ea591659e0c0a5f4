namespace Velledex.InPlant.Services.IPS.PackageTranscriberService.Interface
{
    /// <summary>
    /// Prepares delivered packages for the platforms.
    /// </summary>
    public interface ITranscriberService
    {
        /// <summary>
        /// Writes the CMS package again, in the current package format, into the output folder and
        /// returns the new package's path.
        /// </summary>
        string Revise(string cmsPackageAbsoluteFileName, string outputDirectoryName);
    }
}
