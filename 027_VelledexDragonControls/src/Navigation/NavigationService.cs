namespace Velledex.Dragon.Navigation
{
    using System;
    using System.Collections.Generic;
    using Velledex.Dragon.Controls.Interface;
    using Velledex.Dragon.Navigation.Interface;

    /// <summary>
    /// The journal of pages: Navigate shows a page and keeps the one it leaves on the back stack,
    /// GoBack returns to the last one kept. Navigation is the service the application's pages
    /// share.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private static INavigationService _navigation = new NavigationService();
        private readonly Stack<IPage> _backStack = new Stack<IPage>();

        public static INavigationService Navigation
        {
            get { return _navigation; }
            set { _navigation = value; }
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public IPage CurrentSource { get; private set; }

        public bool CanGoBack
        {
            get { return _backStack.Count > 0; }
        }

        public IEnumerable<IPage> BackStack
        {
            get { return _backStack; }
        }

        /// <summary>
        /// The page being left may cancel; otherwise it is hidden and kept for Back, and the new
        /// page is shown in front. Navigating to the current page does nothing.
        /// </summary>
        public bool Navigate(IPage source)
        {
            if (source == null || source == CurrentSource)
                return false;
            var from = CurrentSource;
            if (!Leave(from, source, NavigationMode.New))
                return false;
            if (from != null)
                _backStack.Push(from);
            Enter(from, source, NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                return;
            var from = CurrentSource;
            var to = _backStack.Peek();
            if (!Leave(from, to, NavigationMode.Back))
                return;
            _backStack.Pop();
            Enter(from, to, NavigationMode.Back);
        }

        /// <summary>
        /// Drops the newest back entry, which is told it left the journal; null when there is none.
        /// </summary>
        public IPage RemoveBackEntry()
        {
            if (!CanGoBack)
                return null;
            var page = _backStack.Pop();
            page.OnRemovedFromJournal(new JournalEntryRemovedEventArgs());
            return page;
        }

        private static bool Leave(IPage from, IPage to, NavigationMode mode)
        {
            if (from == null)
                return true;
            var navigating = new NavigatingCancelEventArgs(to, mode, true, true);
            from.OnNavigatingFrom(navigating);
            if (navigating.Cancel)
                return false;
            from.OnNavigatedFrom(new NavigationEventArgs(null, from, to, mode, true));
            from.Hide();
            return true;
        }

        private void Enter(IPage from, IPage to, NavigationMode mode)
        {
            CurrentSource = to;
            to.Show();
            to.BringToFront();
            var navigated = new NavigationEventArgs(null, from, to, mode, true);
            to.OnNavigatedTo(navigated);
            var handler = Navigated;
            if (handler != null)
                handler(this, navigated);
        }
    }
}
