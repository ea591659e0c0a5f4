namespace Velledex.InPlant.InformationModel.Platform
{
    /// <summary>
    ///     This interface is used to abstract the system information.
    /// </summary>
    public interface ISystemAttribute
    {
        /// <summary>
        /// Common hardware fields; PlatformInformation implements this and adds platform-specific
        /// members.
        /// </summary>
        string Name { get; set; }

        string Model { get; set; }

        string SerialNumber { get; set; }

        string TagNumber { get; set; }

        string BiosVersion { get; set; }

        string Processor { get; set; }

        string Memory { get; set; }

        string DiskDrive { get; set; }
    }
}
