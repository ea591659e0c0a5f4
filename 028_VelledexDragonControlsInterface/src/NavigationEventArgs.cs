using System;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Provides data for navigation notifications, which occur after the transition
    /// is handled.
    /// </summary>
    public sealed class NavigationEventArgs : EventArgs
    {
        #region - Constructors -

        /// <summary>
        /// Creates an instance of the <see cref="NavigationEventArgs"/> class.
        /// </summary>
        /// <param name="content">
        /// The content that is navigated to.
        /// </param>
        /// <param name="fromSource">
        /// The source context from which navigation occurred.
        /// </param>
        /// <param name="toSource">
        /// The source context to which navigation occurred.
        /// </param>
        public NavigationEventArgs(object content, IPage fromSource, IPage toSource)
        {
            // No argument is checked, so the content and either page may be null and are stored as
            // given.
            Content = content;
            this.FromSource = fromSource;
            // Defaults to New so that the three-argument form describes a fresh navigation. The
            // longer overloads overwrite this, because a chained constructor's body runs before
            // the caller's body.
            this.NavigationMode = NavigationMode.New;
            this.ToSource = toSource;
        }

        /// <summary>
        /// Creates an instance of the <see cref="NavigationEventArgs"/> class.
        /// </summary>
        /// <param name="content">
        /// The content that is navigated to.
        /// </param>
        /// <param name="fromSource">
        /// The source context from which navigation occurred.
        /// </param>
        /// <param name="toSource">
        /// The source context to which navigation occurred.
        /// </param>
        /// <param name="navigationMode">
        /// The <see cref="Interface.NavigationMode"/> value, which specifies how the navigation request was made.
        /// </param>
        public NavigationEventArgs(object content, IPage fromSource, IPage toSource, NavigationMode navigationMode)
            : this(content, fromSource, toSource)
        {
            // Runs after the chained constructor's body, so this value replaces the New default
            // rather than being replaced by it.
            this.NavigationMode = navigationMode;
        }

        /// <summary>
        /// Creates an instance of the <see cref="NavigationEventArgs"/> class.
        /// </summary>
        /// <param name="content">
        /// The content that is navigated to.
        /// </param>
        /// <param name="fromSource">
        /// The source context from which navigation occurred.
        /// </param>
        /// <param name="toSource">
        /// The source context to which navigation occurred.
        /// </param>
        /// <param name="navigationMode">
        /// The <see cref="Interface.NavigationMode"/> value, which specifies how the navigation request was made.
        /// </param>
        /// <param name="isNavigationInitiator">
        /// The value indicating whether this context is the initiator of the navigation. If another origin of navigation causes
        /// this transition, the value of this parameter is false.
        /// </param>
        public NavigationEventArgs(object content, IPage fromSource, IPage toSource, NavigationMode navigationMode, bool isNavigationInitiator)
            : this(content, fromSource, toSource, navigationMode)
        {
            // Only this overload sets the initiator flag. Every shorter overload leaves it false,
            // so a handler cannot tell an unset flag from a context that did not initiate the
            // navigation.
            this.IsNavigationInitiator = isNavigationInitiator;
        }
        #endregion

        #region - Properties -

        /// <summary>
        /// Gets the content that is navigated to.
        /// </summary>
        public object Content { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this context is the initiator of the navigation.
        /// </summary>
        /// <remarks>
        /// If another origin of navigation causes this transition, the value of this property is false.
        /// </remarks>
        public bool IsNavigationInitiator { get; private set; }

        /// <summary>
        /// Gets a value that indicates how the navigation request was made.
        /// </summary>
        public NavigationMode NavigationMode { get; private set; }

        /// <summary>
        /// Gets a value indicating the source context from which navigation occurred.
        /// </summary>
        public IPage FromSource { get; private set; }

        /// <summary>
        /// Gets a value indicating the source context to which navigation occurred.
        /// </summary>
        public IPage ToSource { get; private set; }
        #endregion
    }
}
