using System.Drawing;

namespace EvreRex.Common
{
    /// <summary>
    /// A container that keeps its background in an off-screen picture, from which its children
    /// copy the part under them.
    /// </summary>
    public interface IControlBackground
    {
        Bitmap OffscreenImage { get; }

        void GetMyBackground(Graphics gfx, Rectangle area);
    }
}
