/*
 * Code-behind for a dialog whose content and behaviour come wholly from its markup, loaded by
 * InitializeComponent in the constructor.
 */
using Velledex.InPlant.Application.Fred.Common.Controls.CustomControls;
using System.Windows;
using System.Windows.Controls;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for ActivationDialog.xaml.
    /// </summary>
    public partial class ActivationDialog
    {
        public ActivationDialog()
        {
            InitializeComponent();
        }
    }
}
