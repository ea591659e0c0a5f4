/*
 * Modal keyboard view whose edited value, display and edit formats, and parameter size and type
 * are all strings.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface IEditKeyboardDitheredView : IModalDitheredPageView
    {
        string EditedValue { get; set; }

        string DisplayFormat { get; set; }

        string EditFormat { get; set; }

        string ParameterSize { get; set; }

        string ParameterType { get; set; }
    }
}
