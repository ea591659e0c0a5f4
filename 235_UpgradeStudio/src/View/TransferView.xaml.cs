/*
 * Code-behind that opens in the shell the folder a hyperlink in the view points to. A missing
 * folder is created first. If creating or opening it fails, an information message is shown. If an
 * existing folder fails to open, the failure is ignored.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for TransferView.xaml.
    /// </summary>
    public partial class TransferView
    {
        #region Constructor

        public TransferView()
        {
            InitializeComponent();
        }
        #endregion

        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // OriginalString is the path as written in the link, and AbsoluteUri is the file URI
            // that the shell is asked to open.
            if (Directory.Exists(e.Uri.OriginalString))
            {
                try
                {
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                    // The event is marked handled only after the start succeeds.
                    e.Handled = true;
                }
                catch (System.SystemException)
                {
                    // do nothing
                }
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(e.Uri.OriginalString);
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                    e.Handled = true;
                }
                catch  (System.SystemException)
                {
                    // This message is shown both when creating the folder fails and when opening
                    // it fails.
                    MessageBox.Show("The folder has not been created yet", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
    }
}
