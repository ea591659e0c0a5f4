#region


#endregion

namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
    ///   Event handler for application startup event
    /// </summary>
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);
}
