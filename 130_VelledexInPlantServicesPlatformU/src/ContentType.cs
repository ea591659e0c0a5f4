namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Represents the Content type, which can be a DeviceDescription, Firmware, Application, OS or KBA, Manuals, License etc.
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Description of the device
        /// </summary>
        DeviceDescription = 0,
        /// <summary>
        /// Firmware of the device
        /// </summary>
        Firmware = 1,
        /// <summary>
        /// Applications of the device
        /// </summary>
        Application = 2,
        /// <summary>
        ///  Operating System of the device
        /// </summary>
        Os = 3,
        /// <summary>
        ///  KBA 
        /// </summary>
        KBA = 4,
        /// <summary>
        /// Device related Manuals
        /// </summary>
        Manuals = 5,
        /// <summary>
        /// Numbers are assigned in order. Add new members at the end so the existing values and
        /// their names do not change.
        /// </summary>
        License = 6,
        PdfFiles = 7,
        Activation = 8
    }
}
