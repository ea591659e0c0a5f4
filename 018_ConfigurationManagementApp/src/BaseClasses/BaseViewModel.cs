using System.ComponentModel;

namespace ConfigurationManagementApp.BaseClasses
{
    #region BaseViewModel Class

    /// <summary>
    /// Base for view models that bindings observe through PropertyChanged.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region Constructors

        public BaseViewModel()
        {
            //Stub
            //Default constructor
        }

        #endregion Constructors

        #region Functions

        #region Event Handlers

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event Handlers

        #region NotifyPropertyChanged

        /// <summary>
        /// Called when a property of a viewmodel object changes.
        /// This Notifies the property change, so that the binding is updated based on property changes.
        /// </summary>
        /// <param name="info">info</param>
        public void NotifyPropertyChanged(string info)
        {
            // With no handler attached, no event is raised and nothing else happens.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion NotifyPropertyChanged

        #endregion Functions
    }

    #endregion BaseViewModel Class
}
