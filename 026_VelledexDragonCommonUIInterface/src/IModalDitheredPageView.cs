/*
 * Base for the modal views: a string-keyed DataSource, help text, and removal of button event
 * handlers.
 */
using System.Collections.Generic;

namespace Velledex.Dragon.Common.UI.Interface
{
    public interface IModalDitheredPageView
    {
        IDictionary<string, object> DataSource { get; }

        string HelpText { get; set; }

        void RemoveButtonEventHandlers();
    }
}
