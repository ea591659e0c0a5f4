using System.ComponentModel;

namespace Velledex.InPlant.Application.Fred.Common.Controls.ViewModels
{
    /// <summary>
    /// MVVM Light's ObservableObject with the property-changing notification (INotifyPropertyChanging,
    /// RaisePropertyChanging) that MVVM Light 4 had and the served 5.4 no longer has; the view
    /// models of this namespace take it under the same name.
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
