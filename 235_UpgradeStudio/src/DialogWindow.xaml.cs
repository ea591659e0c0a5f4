using System.Windows;

namespace UpgradeStudio
{
    /// <summary>
    /// A modal dialog showing the view model its DialogWindowViewModel holds.
    /// </summary>
    public partial class DialogWindow : Window
    {
        public DialogWindow()
        {
            InitializeComponent();
        }
    }
}
