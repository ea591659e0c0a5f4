/*
 * Edit keyboard view with separate hour, minute and second values, each a string.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface ITimeEditKeyboardDitheredView : IEditKeyboardDitheredView, IModalDitheredPageView
    {
        string HrValue { get; set; }

        string MinValue { get; set; }

        string SecValue { get; set; }
    }
}
