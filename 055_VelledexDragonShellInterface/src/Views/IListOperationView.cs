namespace Velledex.Dragon.Shell.Interface.Views
{
    using System.Collections.Generic;
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Interface for ListOperationView
    /// </summary>
    public interface IListOperationView : IOperationView
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        List<ITouchListItem> Items { get; set; }
    }
}
