/*
 * Time edit keyboard view that adds an IsAm flag for 12-hour input.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface ITime12HrEditKeyboardDitheredView : ITimeEditKeyboardDitheredView, IEditKeyboardDitheredView, IModalDitheredPageView
    {
        bool IsAm { get; set; }
    }
}
