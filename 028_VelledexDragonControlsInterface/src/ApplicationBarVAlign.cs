namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Specifies the vertical alignment options for application bars.
    /// </summary>
    public enum ApplicationBarVAlign
    {
        /// <summary>
        /// Bottom is zero, so an uninitialized alignment means bottom.
        /// </summary>
        Bottom,
        Top,
    }
}
