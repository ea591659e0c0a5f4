namespace ConfigurationManagementApp.BaseClasses
{
    /// <summary>
    /// Where the unit keeps the configurations a copy is meant for.
    /// </summary>
    public enum MemoryType
    {
        /// <summary>
        /// Not set.
        /// </summary>
        None = 0,

        /// <summary>
        /// The unit's SD memory (\sdmemory\devconfig\hart), which CommManager reads and writes.
        /// </summary>
        SdMemory = 1
    }
}
