using System.ComponentModel;

namespace Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels
{
    /// <summary>
    /// Base of the view models that bindings observe through PropertyChanged.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaiseNotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
