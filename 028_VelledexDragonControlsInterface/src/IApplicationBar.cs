using System;
using System.Collections.Generic;
using System.Drawing;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Provides the ability to display and access information on a possible application bar.
    /// </summary>
    public interface IApplicationBar : IDisposable
    {
        Color BackgroundColor { get; }

        /// <summary>
        /// Exposed as a mutable List, so callers can change the button set without going through
        /// AddButton.
        /// </summary>
        List<IApplicationBarButton> Buttons { get; }

        double DefaultSize { get; }

        Color ForegroundColor { get; }

        /// <summary>
        /// Gets the currently highlighted button.
        /// </summary>
        IApplicationBarButton HighlightedButton { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the application bar has been initialized.
        /// </summary>
        bool IsInitialized { get; set; }

        bool IsMenuEnabled { get; set; }

        bool IsVisible { get; set; }

        Point Location { get; }

        double MiniSize { get; }

        /// <summary>
        /// None is the last value, not zero, so an unset mode field reads as Default.
        /// </summary>
        ApplicationBarMode Mode { get; set; }

        Size Size { get; }

        /// <summary>
        /// Gets the currently selected button, if any.
        /// </summary>
        IApplicationBarButton SelectedButton { get; }

        /// <summary>
        /// Occurs when the state of the application bar is changed.
        /// </summary>
        event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Adds an application bar button.
        /// </summary>
        /// <param name="button">The <see cref="IApplicationBarButton"/> for the new button.</param>
        /// <param name="imagetopmargin">Top margin of button image from zero so icon can be adjusted up to minus 10</param>
        void AddButton(IApplicationBarButton button, int imagetopmargin = 0);

        void BringToFront();

        void Focus();

        void SetAlignment(ApplicationBarVAlign alignment);

        /// <summary>
        /// Takes a name string, though IApplicationBarButton exposes Text and Index but no Name
        /// member.
        /// </summary>
        void SelectButton(string buttonName);

        /// <summary>
        /// Static is the zero default of ApplicationBarButtonSize.
        /// </summary>
        void SetButtonSize(ApplicationBarButtonSize size);

        void UnselectButtons();
    }
}
