// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow of the Compact Framework, a hidden window
// that receives window messages. Here a window is known only inside this process: PostMessage
// hands a message to the window with that handle on a pool thread, and a message for any other
// handle is dropped.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.WindowsCE.Forms
{
    public class MessageWindow : IDisposable
    {
        private static readonly Dictionary<IntPtr, MessageWindow> Windows = new Dictionary<IntPtr, MessageWindow>();
        private static int _lastHandle;

        public MessageWindow()
        {
            Hwnd = new IntPtr(Interlocked.Increment(ref _lastHandle));
            lock (Windows)
            {
                Windows.Add(Hwnd, this);
            }
        }

        public IntPtr Hwnd { get; private set; }

        public string Text { get; set; }

        public static void PostMessage(ref Message message)
        {
            MessageWindow window;
            lock (Windows)
            {
                Windows.TryGetValue(message.HWnd, out window);
            }

            if (window != null)
            {
                var posted = message;
                ThreadPool.QueueUserWorkItem(_ => window.WndProc(ref posted));
            }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
            lock (Windows)
            {
                Windows.Remove(Hwnd);
            }
        }
    }
}
