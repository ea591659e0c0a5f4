/*
 * Splits a dialog title into major and minor strings, with flags to highlight the minor part and
 * to scroll the full title.
 */
using System;
using Velledex.Dragon.Controls.Presenters;

namespace Velledex.Dragon.Controls.Models
{    
    public interface IDialogMajorMinorTitleModel : IDialogTitleModel   
    {
        #region Properties
             
        String TitleMajor { get; }

        String TitleMinor { get; }

        bool TitleMinorHighlight { get; }

        bool FullTitleScrollable { get;  }

        #endregion
    }
}
