/*
 * Lets a WPF visual be passed where Windows Forms APIs expect an owner window, by wrapping the
 * native handle of its HwndSource in a small IWin32Window.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace UpgradeStudio.Extensions
{
    public static class WpfExtensions
    {
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Visual visual)
        {
            // The visual must be shown in a window backed by an HwndSource; otherwise source is
            // null.
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            return new OldWindow(source.Handle);
        }

        private class OldWindow : System.Windows.Forms.IWin32Window
        {
            private readonly System.IntPtr _handle;

            public OldWindow(System.IntPtr handle)
            {
                _handle = handle;
            }

            /// <summary>
            /// This is an explicit interface implementation, so Handle is reachable only through
            /// IWin32Window.
            /// </summary>
            System.IntPtr System.Windows.Forms.IWin32Window.Handle
            {
                get { return _handle; }
            }
        }
    }
}
