namespace Velledex.Dragon.Shell.Interface.Views
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for application detail view
    /// </summary>
    public interface IDetailView
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>The data source.</value>
        IDictionary<string, object> DataSource { get; }
    }
}
