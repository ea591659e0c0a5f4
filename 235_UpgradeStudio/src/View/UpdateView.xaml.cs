using System.Windows.Controls;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for UpdateView.xaml
    /// </summary>
    public partial class UpdateView : UserControl
    {
        /// <summary>
        /// Code-behind holds no logic beyond loading the XAML.
        /// </summary>
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
