using System.Windows;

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
    }
}
