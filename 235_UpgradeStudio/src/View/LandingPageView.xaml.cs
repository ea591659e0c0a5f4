using System.Windows.Controls;

namespace UpgradeStudio.View
{
    /// <summary>
    /// The landing page of the main window.
    /// </summary>
    public partial class LandingPageView : UserControl
    {
        public LandingPageView()
        {
            InitializeComponent();
        }
    }
}
