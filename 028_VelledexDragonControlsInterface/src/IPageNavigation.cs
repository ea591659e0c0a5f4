using System;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// OnNavigatingFrom runs before the page stops being active and receives cancellable arguments,
    /// while OnNavigatedFrom and OnNavigatedTo run after the transition is handled. BackKeyPress
    /// handlers set Cancel on the shared arguments to stop the back key action. BeginLayoutChanged
    /// is raised before the layout changes, and OrientationChanged is raised while it changes.
    /// </summary>
    public interface IPageNavigation
    {
        /// <summary>
        /// Occurs when user is pressing the hardware back key.
        /// </summary>
        event EventHandler<CancelEventArgs> BackKeyPress;

        /// <summary>
        /// Called before the layout begins to be changed.
        /// </summary>
        event EventHandler<OrientationChangedEventArgs> BeginLayoutChanged;

        /// <summary>
        /// Called when the layout and orientation of this instance is changing.
        /// </summary>
        event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        /// <summary>
        /// Called when the hardware back key is pressed.
        /// </summary>
        /// <param name="e">Arguments that allow the back key press to be cancelled.</param>
        void OnBackKeyPress(CancelEventArgs e);

        /// <summary>
        /// Called when the layout and orientation of this instance is changing.
        /// </summary>
        /// <param name="e">Arguments that describe the change in the orientation of the page.</param>
        void OnOrientationChanged(OrientationChangedEventArgs e);

        /// <summary>
        /// Called before an instance is removed from the journal.
        /// </summary>
        /// <param name="e">Arguments that describe the instance that is removed.</param>
        void OnRemovedFromJournal(JournalEntryRemovedEventArgs e);

        /// <summary>
        /// Called when this instance is no longer the active instance.
        /// </summary>
        /// <param name="e">Arguments that describe how this instance was navigated away from.</param>
        void OnNavigatedFrom(NavigationEventArgs e);

        /// <summary>
        /// Called when this instance becomes the active instance.
        /// </summary>
        /// <param name="e">Arguments that describe how this instance was reached.</param>
        void OnNavigatedTo(NavigationEventArgs e);

        /// <summary>
        /// Called before the instance is no longer the active instance.
        /// </summary>
        /// <param name="e">Arguments that describe further actions, which might alter the behavior of navigation.</param>
        void OnNavigatingFrom(NavigatingCancelEventArgs e);
    }
}
