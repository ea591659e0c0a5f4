/*
 * Adds read-only and diagnostic flags and a subscription refresh call to the touch-list chooser
 * modal view.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface ICheckBoxChooserDitheredView : ITouchListChooserDitheredView, IModalDitheredPageView
    {
        bool ReadOnly { get; set; }

        bool Diagnostic { get; set; }

        void UpdateSubscription();
    }
}
