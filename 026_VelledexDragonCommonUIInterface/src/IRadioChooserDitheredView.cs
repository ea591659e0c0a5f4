/*
 * Touch-list chooser modal view with a ulong SelectedItem, a read-only flag and a subscription
 * refresh call.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface IRadioChooserDitheredView : ITouchListChooserDitheredView, IModalDitheredPageView
    {
        ulong SelectedItem { get; set; }

        bool ReadOnly { get; set; }

        void UpdateSubscription();
    }
}
