using GalaSoft.MvvmLight;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;

namespace UpgradeStudio.Model
{
    /// <summary>
    /// A transfer operation as the transfer screen lists it. An operation whose destination is a
    /// path on the handheld (starting with a backslash) sends a file the user picks (Text); one
    /// whose destination is a folder of this PC collects into that folder. A browsed file shows
    /// in the screen's box as soon as Text is set.
    /// </summary>
    public class TransferOperatorModel : ObservableObject
    {
        private string _text;

        public TransferOperatorModel(TransferOperator transferOperator)
        {
            Id = transferOperator.Id;
            Destination = transferOperator.Destination;
            DisplayName = transferOperator.DisplayName;
            Text = transferOperator.FilePath;
        }

        public string Id { get; set; }
        public string Destination { get; set; }
        public string DisplayName { get; set; }
        public string Text
        {
            get { return _text; }
            set { _text = value; RaisePropertyChanged("Text"); }
        }

        public bool HasUserInput
        {
            get { return Destination != null && Destination.StartsWith("\\"); }
        }
    }
}
