namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// Interface for application operation view
    /// </summary>
    public interface IOperationView
    {
        /// <summary>
        /// Raised when the operation view changes size. The event carries no size data, so handlers
        /// read the new bounds from the view itself. Display, BringToFront and SendToBack change
        /// what is on screen, and the interface does not say whether they raise it.
        /// </summary>
        event System.EventHandler OperationResize;
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Displayeds this instance.
        /// </summary>
        void Display();

        /// <summary>
        /// Writes this instance.
        /// </summary>
        void Write();
        
        /// <summary>
        /// Brings to front.
        /// </summary>
        void BringToFront();

        /// <summary>
        /// Prefilters the message.
        /// </summary>
        /// <param name="m">The m.</param>
        /// <returns><c>true</c> if the message is filtered; otherwise, <c>false</c>.</returns>
        bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m);
        
        /// <summary>
        /// Sends to back.
        /// </summary>
        void SendToBack();
    }
}
