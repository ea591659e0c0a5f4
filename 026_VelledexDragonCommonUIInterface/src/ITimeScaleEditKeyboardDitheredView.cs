/*
 * Edit keyboard view that adds an unsigned TimeScale value.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface ITimeScaleEditKeyboardDitheredView : IEditKeyboardDitheredView, IModalDitheredPageView
    {
        uint TimeScale { get; set; }
    }
}
