namespace     Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    /// <summary>
    /// Type of file/folder
    /// </summary>
    public enum LdtItemType
    {
        /// <summary>
        /// Not specified
        /// </summary>
        None = 0,

        /// <summary>
        /// File
        /// </summary>
        File = 1,

        /// <summary>
        /// Folder
        /// </summary>
        Folder
    }
}
