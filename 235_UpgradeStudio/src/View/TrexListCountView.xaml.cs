using System.Windows.Controls;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for TrexListCountView.xaml.
    /// </summary>
    public partial class TrexListCountView
    {
        public TrexListCountView()
        {
            // Loads the grid declared in TrexListCountView.xaml.
            InitializeComponent();
        }
    }
}
