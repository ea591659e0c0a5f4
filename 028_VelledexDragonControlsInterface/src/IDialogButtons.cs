using System;
using System.Collections.Generic;
using System.Drawing;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Encapsulates the properties of and supporting events for a usercontrol to provide a standard dialog control
    /// to the user.
    /// </summary>
    public interface IDialogButtons
    {
        event EventHandler OkButtonClick;

        event EventHandler CancelButtonClick;

        event EventHandler DiscardButtonClick;

        event EventHandler SendButtonClick;

        event EventHandler YesButtonClick;

        event EventHandler NoButtonClick;

        /// <summary>
        /// NavigateUp has no matching ButtonEffected value, so it cannot be shown or hidden on its
        /// own.
        /// </summary>
        event EventHandler NavigateUp;

        // Custom Button Events
        event EventHandler Custom0ButtonClick;

        event EventHandler Custom1ButtonClick;

        event EventHandler Custom2ButtonClick;

        event EventHandler Custom3ButtonClick;

        /// <summary>
        /// Gets the size of the control.
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Gets or sets the location of the control.
        /// </summary>
        Point Location { get; set; }

        /// <summary>
        /// ButtonEffected has no custom entries, so these four calls cannot target the Custom0 to
        /// Custom3 buttons.
        /// </summary>
        void DisableButton(ButtonEffected button);

        void EnableButton(ButtonEffected button);

        void HideButton(ButtonEffected button);

        void ShowButton(ButtonEffected button);

        /// <summary>
        /// Affects all buttons at once, unlike the per-button forms above.
        /// </summary>
        void HideButtons();

        void ShowButtons();

        //Added for customApplication handling
        void ConfigureCustomButtons(List<string> Buttons);
    }
}
