namespace ConfigurationManagementApp.Interfaces
{
    /// <summary>
    /// The kind of a node in the configuration trees.
    /// </summary>
    public enum TreeViewNode
    {
        /// <summary>
        /// Not set.
        /// </summary>
        None = 0,

        /// <summary>
        /// The root holding the configurations of one side.
        /// </summary>
        Root = 1,

        /// <summary>
        /// One configuration.
        /// </summary>
        Config = 2
    }
}
