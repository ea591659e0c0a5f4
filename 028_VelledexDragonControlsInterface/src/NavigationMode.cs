namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Specifies how a page is navigated.
    /// </summary>
    public enum NavigationMode
    {
        /// <summary>
        /// Go to a new page by replacing the content of the existing page.
        /// </summary>
        New,

        /// <summary>
        /// Go to an existing page from the backward navigation cache.
        /// </summary>
        Back,

        /// <summary>
        /// Go to an existing page from the forward navigation cache.
        /// </summary>
        Forward,

        /// <summary>
        /// Refreshes the current page.
        /// </summary>
        Refresh,

        /// <summary>
        /// Proceed to the next application in the navigation sequence.
        /// </summary>
        External,

        /// <summary>
        /// Proceed out of the navigation sequence.
        /// </summary>
        Exit,
    }
}
