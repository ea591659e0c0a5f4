using System;
using GalaSoft.MvvmLight.Command;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The notice that the units restart during the installation, with its "do not show this
    /// again" choice.
    /// </summary>
    public class NoticeTrexRestartViewModel : ViewModelBase
    {
        private bool _isDoNotShowMessageAgain;

        public NoticeTrexRestartViewModel(Action closeAction)
        {
            OkCommand = new RelayCommand(closeAction);
        }

        public bool IsDoNotShowMessageAgain
        {
            get { return _isDoNotShowMessageAgain; }
            set { _isDoNotShowMessageAgain = value; RaisePropertyChanged("IsDoNotShowMessageAgain"); }
        }

        public RelayCommand OkCommand { get; private set; }
    }
}
