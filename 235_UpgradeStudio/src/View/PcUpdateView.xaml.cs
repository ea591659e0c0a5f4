using System.Windows;
using System.Windows.Controls;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for PcUpdateView.xaml
    /// </summary>
    public partial class PcUpdateView : UserControl
    {
        /// <summary>
        /// Code-behind holds no logic beyond loading the XAML.
        /// </summary>
        public PcUpdateView()
        {
            InitializeComponent();
        }
    }
}
