using System.Collections.Generic;

namespace Velledex.Dragon.Controls.Models
{
    #region Public Members

    /// <summary>
    /// Defines the interface for the Graph Control Model.
    /// </summary>
    public interface IGraphControlModel
    {
        /// <summary>
        /// Gets the data to be outputed onto the screen
        /// </summary>
        IDictionary<string, object> DataSource { get; }

        /// <summary>
        /// Gets the min value that fits the x-axis
        /// </summary>
        float XAxisMinValue { get; }

        /// <summary>
        /// Gets the max value that fits the x-axis
        /// </summary>
        float XAxisMaxValue { get; }

        /// <summary>
        /// Gets the amount of time to refresh the graph control
        /// </summary>
        int CycleTime { get; }

        /// <summary>
        /// Loads DataSource and the axis limits before the graph is drawn.
        /// </summary>
        void Fill();
    }

    #endregion
}
