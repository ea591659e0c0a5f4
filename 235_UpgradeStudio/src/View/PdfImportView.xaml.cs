using System.Windows;
using System.Windows.Controls;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for PdfImportView.xaml.
    /// </summary>
    public partial class PdfImportView : Window
    {
        public PdfImportView()
        {
            // The close button and its image exist only after this call.
            InitializeComponent();
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            // Do nothing
        }
    }
}
