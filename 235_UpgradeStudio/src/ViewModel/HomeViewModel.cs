/*
 * Holds four parameterless MVVM Light RelayCommand properties for a view to bind to; the class has
 * no other state or behaviour.
 */
#region ***   Using   ***

using GalaSoft.MvvmLight.Command;

#endregion  //---   Using   ---


namespace UpgradeStudio.ViewModel
{

    internal class HomeViewModel
    {

        #region     ***   Properties    ***

        #region     Command
        /// <summary>
        /// The setters are private, so only this class can assign these commands; a bound view can
        /// read and invoke them but cannot replace them.
        /// </summary>
        public RelayCommand ActivateTrexCommand { get; private set; }
        public RelayCommand CheckForUpgradesCommand { get; private set; }
        public RelayCommand UpdateHandheldsCommand { get; private set; }
        public RelayCommand ShopForAppsCommand { get; private set; }
        #endregion  //---  Command      ---


        #endregion  //---    Properties   ---



        #region  ***   Constructors    ***

        public HomeViewModel()
        {

        }

        #endregion  //---   Constructors  ---

    }
}
