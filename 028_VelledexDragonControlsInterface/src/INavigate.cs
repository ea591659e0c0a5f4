namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Navigation requests report success as bool; NavigateExternal takes an application name
    /// rather than a page.
    /// </summary>
    public interface INavigate
    {
        /// <summary>
        ///     Navigates the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        bool Navigate(IPage source);

        /// <summary>
        /// Navigates to the supplied application name.
        /// </summary>
        /// <param name="toSource">To source.</param>
        /// <returns></returns>
        bool NavigateExternal(string toSource);

        /// <summary>
        /// Returns bool like Navigate, so callers should check the result.
        /// </summary>
        bool NavigateNonlinear(IPage source);
    }
}
