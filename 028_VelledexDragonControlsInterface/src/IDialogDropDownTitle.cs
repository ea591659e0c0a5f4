/*
 * Extends IDialogTitle with a list of Sources, button text, and an event reporting a selected
 * index and label.
 */
using System;
using System.Collections.Generic;

namespace Velledex.Dragon.Controls.Interface
{
    public interface IDialogDropDownTitle : IDialogTitle
    {
        List<string> Sources { get; set; }

        string ButtonText { get; set; }

        event EventHandler<DropDownSelectedParameterEventArgs> NewParameterSelectedEvent;
    }
}
