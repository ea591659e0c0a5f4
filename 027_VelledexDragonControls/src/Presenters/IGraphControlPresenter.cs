namespace Velledex.Dragon.Controls.Presenters
{
    using System.Windows.Forms;
    using Velledex.Dragon.Navigation;
    using Velledex.Dragon.Navigation.Interface;

    #region Public Members

    /// <summary>
    /// Defines the interface to the GraphControlPresenter.
    /// </summary>
    public interface IGraphControlPresenter
    {
        /// <summary>
        /// Display the control and give it control to the UI thread.
        /// </summary>        
        void Display();
    }

    #endregion
}
