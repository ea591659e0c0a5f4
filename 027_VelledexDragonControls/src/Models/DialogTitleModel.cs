using System.Collections.Generic;

namespace Velledex.Dragon.Controls.Models
{
    /// Concrete class implementing the interface IDialogTitleModel
    public class DialogTitleModel : IDialogTitleModel
    {
        #region constructors
        public DialogTitleModel(IDictionary<string, object> dataSource)
        {
            DataSource = dataSource;
        }
        #endregion

        #region properties
        public IDictionary<string, object> DataSource { get; protected set; }

        public bool HelpVisible { get; protected set; }
        #endregion

        #region public methods
        /// Implements Fill method defined in the IDialogTitleModel interface. Here the constructor dependency(DataSource) is fed into the required fields. 
        public virtual void Fill()
        {
            // With no data source every property keeps its default, so HelpVisible stays false.
            if (DataSource == null)
            {
                return;
            }
            object data;
            DataSource.TryGetValue("HelpVisible", out data);
            // A missing or null "HelpVisible" entry counts as false; any other non-bool value
            // throws InvalidCastException.
            HelpVisible = data != null && (bool)data;
        }
        #endregion
    }
}
