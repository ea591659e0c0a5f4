/*
 * Event data for IPageNavigation.OnNavigatingFrom giving the target page and navigation mode;
 * Cancel comes from this namespace's CancelEventArgs.
 */
namespace Velledex.Dragon.Controls.Interface
{
    public sealed class NavigatingCancelEventArgs : CancelEventArgs
    {
        #region - Constructor -

        /// <summary>
        /// Implicitly runs the base parameterless constructor, so Cancel starts false, and
        /// IsCancelable and IsNavigationInitiator also stay false here.
        /// </summary>
        public NavigatingCancelEventArgs(IPage source, NavigationMode mode)
        {
            this.NavigationMode = mode;
            this.Source = source;
        }

        /// <summary>
        /// Chains to the two-argument constructor first, so Source and NavigationMode are set
        /// before the two flags.
        /// </summary>
        public NavigatingCancelEventArgs(IPage source, NavigationMode mode, bool isCancelable, bool isNavigationInitiator) : this(source, mode)
        {
            this.IsCancelable = isCancelable;
            this.IsNavigationInitiator = isNavigationInitiator;
        }
        #endregion

        #region - Properties -

        public bool IsCancelable { get; private set; }
        public bool IsNavigationInitiator { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        public IPage Source { get; private set; }
        #endregion
    }
}
