using System.Windows;
using System.Windows.Controls;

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
    }
}
