using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Message = Microsoft.WindowsCE.Forms.Message;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Provides communication with Dragon process using MessageWindow WinCE API.
    /// </summary>
    public class RuntimeMessageWindow : MessageWindow, IRuntimeMessageWindow
    {
        private const int WM_SETTEXT = 0x0C;

        private const int InfinitytReceivedTimeout = -1;

        private readonly int _receiveTimeout;

        private readonly string _processRuntimeGuid;

        /// <summary>
        /// Held as IntPtr so it can go straight into wParam of every posted message.
        /// </summary>
        private readonly IntPtr _currentProcessId;

        private readonly IntPtr _runtimeHwnd;

        /// <summary>
        /// Set by WndProc when an answer arrives and cleared by ReceiveMessage once read; null
        /// means no answer yet.
        /// </summary>
        private RuntimeMessage? _currentReceivedMessage;

        private bool _disposed;

        [DllImport("coredll.dll")]
        public static extern IntPtr FindWindow(IntPtr lpClassName, string lpWindowName);

        [DllImport("coredll.dll")]
        public static extern int SendMessage(IntPtr hWnd, int uMsg, IntPtr wParam, string lParam);

        public RuntimeMessageWindow(string processRuntimeGuid, string guid) : this(processRuntimeGuid, guid, InfinitytReceivedTimeout)
        {
        }

        public RuntimeMessageWindow(string processRuntimeGuid, string guid, int receiveTimeout)
        {
            if (string.IsNullOrEmpty(processRuntimeGuid))
            {
                throw new ArgumentNullException("processRuntimeGuid");
            }

            if (string.IsNullOrEmpty(guid))
            {
                throw new ArgumentNullException("guid");
            }

            if (receiveTimeout < InfinitytReceivedTimeout)
            {
                throw new ArgumentOutOfRangeException("receiveTimeout", "receiveTimeout is less than zero");
            }

            this._processRuntimeGuid = processRuntimeGuid;
            this._receiveTimeout = receiveTimeout;

            // The window title becomes the host assembly guid in 32-digit form without dashes or
            // braces; a malformed guid throws FormatException here.
            this.Text = new Guid(guid).ToString("N");
            this._currentProcessId = new IntPtr(Process.GetCurrentProcess().Id);
            this._disposed = false;

            // The runtime is found by its window title, which must equal the process guid; a
            // window of any class matches.
            this._runtimeHwnd = FindWindow(IntPtr.Zero, this._processRuntimeGuid);
            // Failing here keeps every later post from going to a null handle, so the runtime must
            // already be running when this is built.
            if (this._runtimeHwnd == IntPtr.Zero)
            {
                throw new ArgumentException(String.Format("Not found Hwnd for runtime process: {0}", this._processRuntimeGuid));
            }
        }

        /// <summary>
        /// Creates a new instance of the Velledex.Dragon.Utility.RuntimeMessageWindow class.
        /// </summary>
        /// <param name="hostAssembly">The System.Reflection.Assembly which contains "Guid" attribute.</param>
        /// <returns></returns>
        public static RuntimeMessageWindow Create(Assembly hostAssembly)
        {
            if (hostAssembly == null)
            {
                throw new ArgumentNullException("hostAssembly");
            }

            // Without a Guid attribute the window title falls back to the all-zero guid.
            var guid = Guid.Empty.ToString("B");
            var attributes = hostAssembly.GetCustomAttributes(typeof(GuidAttribute), false);
            if (attributes.Length > 0)
            {
                guid = ((GuidAttribute)attributes[0]).Value;
            }

            // The registry value overrides the built-in process guid; the fallback is used only
            // when the value or its key is absent.
            var processGuid = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DragonRuntime", "ProcessGuid",
                                                        "cf76e3c90d754b17ba0cca43f6eda1f1") ?? "cf76e3c90d754b17ba0cca43f6eda1f1";

            return new RuntimeMessageWindow(processGuid, guid);
        }

        /// <summary>
        /// Sends the specified message for execution.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        public void PostMessage(RuntimeMessage message)
        {
            var msg = Message.Create(this._runtimeHwnd, (int)message, this._currentProcessId, IntPtr.Zero);
            MessageWindow.PostMessage(ref msg);
        }

        /// <summary>
        /// Sends the specified message for execution.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="text">A text to be sent with message.</param>
        /// <exception cref="System.ArgumentNullException">text is null.</exception>
        public void PostMessage(RuntimeMessage message, string text)
        {
            // The text is prefixed with the numeric message id and a dash, so the runtime gets
            // both in one WM_SETTEXT string.
            var messageValue = string.Format("{0}-{1}", (int)message, text);

            lock (this)
            {
                // Clears any stale answer before the new request goes out, so ReceiveMessage only
                // sees a reply to this one.
                this._currentReceivedMessage = null;

                // SendMessage blocks until the runtime handles it, so it runs on a pool thread;
                // this.Hwnd as wParam tells the runtime where to send the answer.
                ThreadPool.QueueUserWorkItem(_ => SendMessage(this._runtimeHwnd, WM_SETTEXT, this.Hwnd, messageValue));
            }
        }

        /// <summary>
        /// Sends the specified message for execution.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="parameter">A additional message-dependent information.</param>
        public void PostMessage(RuntimeMessage message, int parameter)
        {
            var msg = Message.Create(this._runtimeHwnd, (int)message, this._currentProcessId, new IntPtr(parameter));
            MessageWindow.PostMessage(ref msg);
        }

        /// <summary>
        /// Sends the specified message for execution.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="parameter">A additional message-dependent information.</param>
        /// <param name="text">A text to be sent with message.</param>
        /// <exception cref="System.ArgumentNullException">text is null.</exception>
        public void PostMessage(RuntimeMessage message, int parameter, string text)
        {
            // The parameter is dropped; only the message id and text reach the runtime.
            this.PostMessage(message, text);
        }

        /// <summary>
        /// Waits for message.
        /// </summary>
        /// <returns>Received message.</returns>
        /// <exception cref="System.TimeoutException">The message is not received.</exception>
        public RuntimeMessage ReceiveMessage()
        {
            {
                // The counter steps by 3 seconds per sleep, so a timeout of 10 gives checks at 0,
                // 3, 6 and 9, about 12 s in all; Dispose ends the loop early and leads to
                // TimeoutException.
                for (var i = 0; (i <= this._receiveTimeout || this._receiveTimeout == InfinitytReceivedTimeout) && !this._disposed; i += 3)
                {
                    // Polls every 3 s, so an answer can take up to 3 s to be noticed even when it
                    // arrives at once.
                    Thread.Sleep(3000);

                    lock (this)
                    {
                        if (this._currentReceivedMessage.HasValue)
                        {
                            var message = this._currentReceivedMessage.Value;
                            this._currentReceivedMessage = null;

                            return message;
                        }
                    }
                }
            }

            throw new TimeoutException("The message is not received");
        }

        /// <summary>
        /// Hides the base Dispose so the flag is set first, letting a waiting ReceiveMessage stop
        /// on its next check.
        /// </summary>
        public new void Dispose()
        {
            this._disposed = true;
            base.Dispose();
        }

        protected override void WndProc(ref Message m)
        {
            // Only accept and decline answers are kept; all other messages pass to the base
            // handler untouched.
            switch ((RuntimeMessage)m.Msg)
            {
                case RuntimeMessage.UmRuntimeFileUpdateAccepted:
                case RuntimeMessage.UmRuntimeFileUpdateDeclined:
                    this._currentReceivedMessage = (RuntimeMessage)m.Msg;
                    break;
                default:
                    break;
            }

            // Always forwards to the base so normal window messages keep working.
            base.WndProc(ref m);
        }
    }
}
