using System.Windows;
using System.Windows.Controls;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for ActivateView.xaml.
    /// </summary>
    public partial class ActivateView
    {
        public ActivateView()
        {
            // Named elements declared in the XAML exist only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Tells the view model whether a unit's key is entered (a plain text box has no mask to
        /// complete; the licence manager verifies the key itself), so that its Activate button and
        /// Activate All follow.
        /// </summary>
        private void ActivationKeyTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var keyTextBox = (TextBox)sender;
            var viewModel = (ActivateViewModel)DataContext;
            viewModel.ChangeTextCommand.Execute(new object[] { !string.IsNullOrWhiteSpace(keyTextBox.Text), keyTextBox.DataContext });
            viewModel.ActivateCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The Activate command does not follow WPF's requery, so each unit's button asks it again
        /// once its unit (the command parameter) is bound.
        /// </summary>
        private void ActivateButton_OnLoaded(object sender, RoutedEventArgs e)
        {
            ((ActivateViewModel)DataContext).ActivateCommand.RaiseCanExecuteChanged();
        }
    }
}
