namespace Velledex.Dragon.Navigation.Interface
{
    using System;
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// Moves between pages and keeps the journal of those left behind, so Back returns to them.
    /// </summary>
    public interface INavigationService
    {
        event EventHandler<NavigationEventArgs> Navigated;

        bool CanGoBack { get; }

        IPage CurrentSource { get; }

        bool Navigate(IPage source);

        void GoBack();

        IPage RemoveBackEntry();
    }

    /// <summary>
    /// Starts and keeps the device's tasks.
    /// </summary>
    public interface ITaskManager
    {
    }
}
