namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// The application bar button that opens the configuration page.
    /// </summary>
    public interface IConfigApplicationBarButton : IApplicationBarButton
    {
    }
}
