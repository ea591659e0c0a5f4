namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// A modal dialog's title, size and the view model it shows.
    /// </summary>
    public class DialogWindowViewModel : ViewModelBase
    {
        private object _content;
        private string _title;

        public object Content
        {
            get { return _content; }
            set { _content = value; RaisePropertyChanged("Content"); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; RaisePropertyChanged("Title"); }
        }

        public double DialogHeight { get; set; }

        public double DialogWidth { get; set; }
    }
}
