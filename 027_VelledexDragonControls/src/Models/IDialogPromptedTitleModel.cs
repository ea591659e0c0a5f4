/*
 * Adds a prompt string to the dialog title contract of data source, help flag and Fill.
 */
using System;
using Velledex.Dragon.Controls.Presenters;

namespace Velledex.Dragon.Controls.Models
{        
    public interface IDialogPromptedTitleModel : IDialogTitleModel 
    {        
        #region Public Members

        String Prompt { get; }

        #endregion
    }
}
