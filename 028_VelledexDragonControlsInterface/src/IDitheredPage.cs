using System;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Exposes only a click event, with plain EventArgs and no further data.
    /// </summary>
    public interface IDitheredPage
    {
        /// <summary>
        /// Signals the click event.
        /// </summary>
        event EventHandler DitheredClick;
    }
}
