using System;
using System.Windows;
using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;

namespace CustomUserControls
{
    /// <summary>
    /// The progress dialog of a long job; its data context is a ProgressReportDialogViewModel.
    /// </summary>
    public partial class ProgressReportDialog : Window
    {
        public ProgressReportDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// However the dialog is closed (OK, or its title bar's close button), its view model's own
        /// close runs: the job's close handler lifts the main window's overlay and ends the job's
        /// dialog. The view model runs that handler once, so the close it makes itself ends here.
        /// </summary>
        private void ProgressReportDialog_OnClosed(object sender, EventArgs e)
        {
            ((ProgressReportDialogViewModel)DataContext).CloseCommand.Execute(null);
        }
    }
}
