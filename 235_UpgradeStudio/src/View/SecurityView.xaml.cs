/*
 * Code-behind for a view whose layout and behaviour come wholly from its markup; the constructor
 * only loads it.
 */
using System.Windows.Controls;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for SecurityView.xaml.
    /// </summary>
    public partial class SecurityView
    {
        #region Constructor

        public SecurityView()
        {
            InitializeComponent();        
        }
        #endregion
    }
}
