using GalaSoft.MvvmLight;

// This is the ViewModel for the VelledexContent UserControl.
// Its only purpose is to provide a place to put the interaction
//  logic (none to date) between the Views and Controls default
//  DataContext (which is required for the MVC like pattern)
//  and the Controls/Windows Services, Windows Controls,
//  and Windows Resources.

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// Inherits ViewModelBase so bindings get property-change notification; the class has no state
    /// yet, so any added property must raise RaisePropertyChanged for the view to refresh.
    /// </summary>
    public class VelledexContentViewModel : ViewModelBase
    {
        #region ctors
        //---------------------------------------------------------------------
        // Constructor
        //---------------------------------------------------------------------
        public VelledexContentViewModel()
        {
        }
        #endregion ctors
    }
}
