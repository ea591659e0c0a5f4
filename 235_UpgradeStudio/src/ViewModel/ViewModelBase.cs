namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// MVVM Light's ViewModelBase with RaisePropertyChanging (MVVM Light 4 had it, the served 5.4 has
    /// not), from the custom user controls (074), under the name the view models of this namespace use.
    /// </summary>
    public class ViewModelBase : Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels.ViewModelBase
    {
    }

    /// <summary>
    /// MVVM Light's ObservableObject with RaisePropertyChanging, from the common controls (072).
    /// </summary>
    public class ObservableObject : Velledex.InPlant.Application.Fred.Common.Controls.ViewModels.ObservableObject
    {
    }
}
