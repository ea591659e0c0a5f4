using Velledex.Dragon.Scheduler.Periodic.Interface;

namespace Velledex.Dragon.Controls.Models
{
    #region Public Members

    /// <summary>
    /// Common base for status bar items, which all have a text label.
    /// </summary>
    public interface IStatusBarModel
    {
        /// <summary>
        /// Gets the human readable label of the status.
        /// </summary>       
        string Label { get; }

        /// <summary>
        /// Loads the item's current state before it is displayed.
        /// </summary>
        void Fill();
    }        

    #endregion
}
