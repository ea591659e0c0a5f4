using System.Collections.Generic;

namespace Velledex.Dragon.Controls.Models
{            
    /// <summary>
    /// Defines the interface for the Dialog TitlePresenter Model  
    /// </summary>
    public interface IDialogTitleModel
    {          
        #region Properties

        /// <summary>
        /// Title data kept as values looked up by string key.
        /// </summary>
        IDictionary<string, object> DataSource { get; }

        /// <summary>
        /// When true, the title shows its help button.
        /// </summary>
        bool HelpVisible { get;  }

        #endregion

        /// <summary>
        /// Loads the title data before it is displayed.
        /// </summary>
        void Fill();
    }
}
