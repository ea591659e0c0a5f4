/*
 * Wraps the native GDI+ startup and shutdown calls and keeps one process-wide status showing
 * whether the library could be bound. While the status is NotYetChecked or Present, startup calls
 * into the library. Once it is NotPresent, startup returns FileNotFound with a zero token and
 * shutdown does nothing. DrawingHelper reads the same status to choose its drawing path.
 */
namespace EvreRex.Common.Drawing
{
#pragma warning disable 1591
	using System;
	using System.Runtime.InteropServices;
	using EvreRex.Common.Drawing.Native;

	internal class GdipInitAndDispose
	{
		/// <summary>
		/// Starts as NotYetChecked; the first failed startup or shutdown call moves it to NotPresent for
		/// the whole process.
		/// </summary>
		private static FeatureCheck _GdiPlusSupported;

		[DllImport("gdiplus", EntryPoint = "GdiplusStartup")]
		internal static extern GpStatus GdiplusStartupWM(out IntPtr token, GdiplusStartupInput input, out GdiplusStartupOutput output);

		[DllImport("gdiplus", EntryPoint = "GdiplusShutdown")]
		internal static extern void GdiplusShutdownWM(IntPtr token);

        /// <summary>
        /// The public setter lets other code force the status; setting NotPresent sends every
        /// DrawingHelper down its plain path.
        /// </summary>
        public static FeatureCheck GdiPlusSupported
        {
            get { return GdipInitAndDispose._GdiPlusSupported; }
            set { GdipInitAndDispose._GdiPlusSupported = value; }
        }


		internal static GpStatus GdiplusStartup(out IntPtr token, GdiplusStartupInput input, out GdiplusStartupOutput output)
		{
            GpStatus result;
            // NotYetChecked is treated like Present so that the first call probes the library.
            if (GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotYetChecked || GdipInitAndDispose.GdiPlusSupported == FeatureCheck.Present)
            {
                try
                {
                    // A successful call leaves the status unchanged, so it stays NotYetChecked
                    // rather than becoming Present.
                    result = GdipInitAndDispose.GdiplusStartupWM(out token, input, out output);
                }
                catch (MissingMethodException)
                {
                    // Recording NotPresent makes every later startup return FileNotFound without
                    // calling into the library.
                    GdipInitAndDispose.GdiPlusSupported = FeatureCheck.NotPresent;
                    token = IntPtr.Zero;
                    output = new GdiplusStartupOutput();
                    result = GpStatus.FileNotFound;
                }
            }
            else
            {
                token = IntPtr.Zero;
                output = new GdiplusStartupOutput();
                return GpStatus.FileNotFound;
            }
            return result;
		}

		internal static void GdiplusShutdown(IntPtr token)
		{
			if (GdipInitAndDispose.GdiPlusSupported == FeatureCheck.NotPresent)
			{
				return;
			}
            try
            {
                GdipInitAndDispose.GdiplusShutdownWM(token);
            }
            catch (MissingMethodException)
            {
                // A failed shutdown also marks GDI+ absent for the rest of the process.
                GdipInitAndDispose.GdiPlusSupported = FeatureCheck.NotPresent;
            }
		}

	}
#pragma warning restore 1591
}
