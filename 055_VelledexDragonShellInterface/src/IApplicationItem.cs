namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.UI.Interface;

    /// <summary>
    /// Interface for implementing a user interface item for a Application
    /// </summary>
    public interface IApplicationItem : ITouchListItem
    {
        /// <summary>
        /// Gets the name of the Assembly.
        /// </summary>
        /// <value>The name of the Assembly.</value>
        string AssemblyName { get; }

        /// <summary>
        /// Gets the index into the image list for the Application.
        /// </summary>
        /// <value>The index of the image.</value>
        int ImageIndex { get; }

        /// <summary>
        /// Gets the small icon.
        /// </summary>
        /// <value>The small icon.</value>
        System.Drawing.Bitmap SmallIcon { get; }
    }
}
