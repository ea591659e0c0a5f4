/*
 * Adds a list of source strings to the dialog title contract of data source, help flag and Fill.
 */
using System.Collections.Generic;
using Velledex.Dragon.Controls.Presenters;

namespace Velledex.Dragon.Controls.Models
{        
    public interface IDialogDropDownTitleModel : IDialogTitleModel
    {
        #region Prop. Members

        List<string> Sources { get; }

        #endregion
    }
}
