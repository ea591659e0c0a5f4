using System.Windows;
using System.Windows.Controls;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for TrexItemView.xaml.
    /// </summary>
    public partial class TrexItemView
    {
        public TrexItemView()
        {
            // Named text blocks and the progress border exist only after this.
            InitializeComponent();
        }
    }
}
