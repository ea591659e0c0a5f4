// Stand-in for Microsoft.WindowsCE.Forms.Message (Compact Framework): a window message with
// its handle, number and two parameters.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd { get; set; }
        public int Msg { get; set; }
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
        public IntPtr Result { get; set; }

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message message = new Message();
            message.HWnd = hWnd;
            message.Msg = msg;
            message.WParam = wparam;
            message.LParam = lparam;
            return message;
        }
    }
}
