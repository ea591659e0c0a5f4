using System.ComponentModel;
using System.Windows;
using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;

namespace CustomUserControls
{
    /// <summary>
    /// The progress dialog of a long job; its data context is a ProgressReportDialogViewModel.
    /// </summary>
    public partial class ProgressReportDialog2 : Window
    {
        public ProgressReportDialog2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A close by the title bar (or Alt+F4) does what OK does once the job has enabled OK: the
        /// job's close handler lifts the main window's overlay and ends the job's dialog. While OK
        /// is disabled the job still runs on this dialog's view model, so the dialog stays open.
        /// The view model takes that handler once, so the close the handler makes, which comes
        /// here again, runs nothing more.
        /// </summary>
        private void ProgressReportDialog2_OnClosing(object sender, CancelEventArgs e)
        {
            var viewModel = (ProgressReportDialogViewModel)DataContext;
            e.Cancel = !viewModel.IsOkEnabled;
            if (viewModel.IsOkEnabled)
            {
                viewModel.OkCommand.Execute(null);
            }
        }
    }
}
