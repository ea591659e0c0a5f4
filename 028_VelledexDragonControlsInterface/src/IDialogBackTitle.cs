namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// A major/minor title with a Back button that returns to the previous page.
    /// </summary>
    public interface IDialogBackTitle : IDialogMajorMinorTitle
    {
    }
}
