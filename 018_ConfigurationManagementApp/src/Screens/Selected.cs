namespace ConfigurationManagementApp.Screens
{
    /// <summary>
    /// This enumeration is to list out if the transfer of files should occur.
    /// </summary>
    public enum Selected
    {
        /// <summary>
        /// This enum describes the none selected state.
        /// </summary>
        None = 0,

        /// <summary>
        /// This enum describes the overwrite state.
        /// </summary>
        Overwrite = 1,

        /// <summary>
        /// This enum describes the skip state.
        /// </summary>
        Skip = 2,

        /// <summary>
        /// This enum describes the rename state.
        /// </summary>
        Rename = 3,
    }
}
