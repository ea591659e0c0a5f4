using System;
using System.Collections.Generic;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Owns the back stack and the current page. Navigate returns bool, so callers should check the
    /// result rather than assume the page changed.
    /// </summary>
    public interface IFrame
    {
        event EventHandler Obscured;

        event EventHandler Unobscured;

        /// <summary>
        ///     Occurs when navigation to content is requested.
        /// </summary>
        event EventHandler<ApplicationSwitchedEventArgs> ApplicationSwitched;

        /// <summary>
        ///     Occurs when navigation to content is requested.
        /// </summary>
        event EventHandler<ApplicationClosedEventArgs> ApplicationClosed;

        /// <summary>
        /// Enumerated, not indexed; PeekBackEntry gives the top entry without removing it.
        /// </summary>
        IEnumerable<IPage> BackStack { get; }

        int CacheSize { get; set; }

        /// <summary>
        /// Check this before calling GoBack, which returns nothing to report failure.
        /// </summary>
        bool CanGoBack { get; }

        bool CanGoForward { get; }

        IPage CurrentSource { get; }

        PageOrientation Orientation { get; }

        IStatusBar StatusBar { get; }

        /// <summary>
        ///     Gets or sets the source navigation.
        /// </summary>
        IPage Source { get; set; }

        /// <summary>
        /// Gets or sets the page content.
        /// </summary>
        IPageContent View { get; set; }

        /// <summary>
        ///     Goes the back.
        /// </summary>
        void GoBack();

        /// <summary>
        ///     Goes the forward.
        /// </summary>
        void GoForward();

        /// <summary>
        ///     Navigates the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        bool Navigate(IPage source);

        /// <summary>
        /// Removes the back entry.
        /// </summary>
        /// <returns>Source page</returns>
        /// <value>
        /// The source of the back entry.
        /// </value>
        IPage RemoveBackEntry();

        /// <summary>
        /// Peeks the back entry.
        /// </summary>
        IPage PeekBackEntry();
    }
}
