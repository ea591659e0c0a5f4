using System.Windows;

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
    }
}
