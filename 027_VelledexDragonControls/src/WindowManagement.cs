/*
 * Hides or shows the Windows CE taskbar through calls into coredll.dll. It also holds shared
 * colours, Arial fonts and a row-height constant, as static members so that any control can use
 * them without an instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Velledex.Dragon.Controls
{
    public class WindowManagement
    {
        /// <summary>
        /// Win32 window functions imported from the Windows CE core library.
        /// </summary>
        [DllImport("coredll.dll")]
        extern static IntPtr FindWindowW(string lpClassName, string lpWindowName);
        [DllImport("coredll.dll")]
        extern static bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        /// <summary>
        /// Show or hide the taskbar in Windows CE
        /// </summary>
        /// <param name="mode">true to hide the taskbar, false to show it</param>
        /// <returns>-1 on error, 0 when hidden or 1 when shown</returns>
        public static int HideTaskBar(bool mode)
        {
            IntPtr hWnd;
            if (mode)
            {
                // Looks up the taskbar window by its class name; a null window name matches any
                // title.
                hWnd = FindWindowW("HHTaskBar", null);
                if (hWnd != IntPtr.Zero)
                {
                    // A command of 0 is SW_HIDE.
                    ShowWindow(hWnd, 0);
                    return 0;
                }
            }
            else
            {
                hWnd = FindWindowW("HHTaskBar", null);
                if (hWnd != IntPtr.Zero)
                {
                    // A command of 1 is SW_SHOWNORMAL.
                    ShowWindow(hWnd, 1);
                    return 1;
                }
            }

            // Reached in either mode when no window with that class exists.
            return -1;
        }

        /// <summary>
        /// Each field holds one fixed RGB value for use across the controls.
        /// </summary>
        public static readonly Color VelledexDarkGray = Color.FromArgb(64, 64, 64);
        public static readonly Color VelledexDimGray = Color.FromArgb(96, 96, 96);
        public static readonly Color VelledexMediumGray = Color.FromArgb(127, 127, 127);
        public static readonly Color VelledexGray = Color.FromArgb(196, 196, 196);
        public static readonly Color VelledexBlue = Color.FromArgb(54, 100, 187);
        public static readonly Color VelledexDarkYellow = Color.FromArgb(251, 210, 120);

        // Velledex Formatting
        public readonly static Font VelledexArial10Bold = new Font("Arial", 10, FontStyle.Bold);
        /// <summary>
        /// Static fields, so every user shares the same Font object for each size and style.
        /// </summary>
        public readonly static Font VelledexArial12Bold = new Font("Arial", 12, FontStyle.Bold);
        public readonly static Font VelledexArial14Bold = new Font("Arial", 14, FontStyle.Bold);
        public readonly static Font VelledexArial16Bold = new Font("Arial", 16, FontStyle.Bold);
        public readonly static Font VelledexArial18Bold = new Font("Arial", 18, FontStyle.Bold);
        public readonly static Font VelledexArial20Bold = new Font("Arial", 20, FontStyle.Bold);
        public readonly static Font VelledexArial10 = new Font("Arial", 10, FontStyle.Regular);
        public readonly static Font VelledexArial12 = new Font("Arial", 12, FontStyle.Regular);
        public readonly static Font VelledexArial14 = new Font("Arial", 14, FontStyle.Regular);
        public readonly static Font VelledexArial16 = new Font("Arial", 16, FontStyle.Regular);
        public readonly static Font VelledexArial18 = new Font("Arial", 18, FontStyle.Regular);
        public readonly static Font VelledexArial20 = new Font("Arial", 20, FontStyle.Regular);

        // Touchpanel settings
        public const int TouchlistRowHeight = 64;
    }
}
