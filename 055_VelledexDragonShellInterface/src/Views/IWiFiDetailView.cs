namespace Velledex.Dragon.Shell.Interface.Views
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for WiFi detail view
    /// </summary>
    public interface IWiFiDetailView : IDetailView
    {
        /// <summary>
        /// Gets or sets the WiFi connection.
        /// </summary>
        /// <value>The WiFi connection.</value>
        List<IWiFiDetailItem> Connection { get; set; }
    }
}
