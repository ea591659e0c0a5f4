using System.ComponentModel;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// MVVM Light's ViewModelBase with the property-changing notification (INotifyPropertyChanging,
    /// RaisePropertyChanging) that MVVM Light 4 had and the served 5.4 no longer has; the view
    /// models of this namespace take it under the same name.
    /// </summary>
    public class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase, INotifyPropertyChanging
    {
        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void RaisePropertyChanging(string propertyName)
        {
            var handler = PropertyChanging;
            if (handler != null)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// MVVM Light's ObservableObject with RaisePropertyChanging, as ViewModelBase above.
    /// </summary>
    public class ObservableObject : GalaSoft.MvvmLight.ObservableObject, INotifyPropertyChanging
    {
        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void RaisePropertyChanging(string propertyName)
        {
            var handler = PropertyChanging;
            if (handler != null)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
