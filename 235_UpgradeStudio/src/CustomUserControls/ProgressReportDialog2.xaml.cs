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
        /// However the dialog is closed, it closes only as OK would (see the view model's CloseAsOk).
        /// </summary>
        private void ProgressReportDialog2_OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !((ProgressReportDialogViewModel)DataContext).CloseAsOk();
        }
    }
}
