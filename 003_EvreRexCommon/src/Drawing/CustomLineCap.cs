/*
 * Wraps a native GDI+ custom line cap and follows the same rule as the brush wrapper: a failed
 * call's status is kept in lastResult. The path-based constructor builds the cap from the native
 * handles of the fill and stroke paths. The finalizer is the only member that deletes the native
 * cap.
 */
namespace EvreRex.Common.Drawing
{
    public class CustomLineCap
    {
        internal GpStatus lastResult;
        internal Common.Drawing.Native.GpCustomLineCap nativeCap;
       
        public CustomLineCap()
        {
            lastResult = GpStatus.Ok;
        }
        
        public CustomLineCap(EvreRex.Common.Drawing.Native.GpCustomLineCap nativeCap, GpStatus status)
        {
            lastResult = status;
            SetNativeCap(nativeCap);
        }

        public CustomLineCap(GraphicsPath fillPath, GraphicsPath strokePath, LineCap baseCap, float baseInset)
        {
            nativeCap = new Common.Drawing.Native.GpCustomLineCap();

            // A null GraphicsPath is passed to GDI+ as a null native path, so the caller can
            // supply only a fill outline or only a stroke outline.
            Common.Drawing.Native.GpPath fillNativePath = null;
            Common.Drawing.Native.GpPath strokeNativePath = null;
            if (fillPath != null)
                fillNativePath = fillPath.nativePath;
            if (strokePath != null)
                strokeNativePath = strokePath.nativePath;
            // The create result is assigned directly, not through SetStatus, so Ok is stored here
            // too.
            lastResult = PInvoke.GdipCreateCustomLineCap(fillNativePath, strokeNativePath, baseCap, baseInset, out nativeCap);
        }
        ~CustomLineCap()
        {
            // There is no Dispose, so the native cap is released only when the garbage collector
            // finalizes this object.
            PInvoke.GdipDeleteCustomLineCap(nativeCap);
        }

        private void SetNativeCap(Common.Drawing.Native.GpCustomLineCap nativeCap)
        {
            this.nativeCap = nativeCap;
        }
        private GpStatus SetStatus(GpStatus status)
        {
            if (status != GpStatus.Ok)
                return (lastResult = status);

            return status;
        }
        public GpStatus SetStrokeCaps(Common.Drawing.Native.GpLineCap startCap, Common.Drawing.Native.GpLineCap endCap)
        {
            // A failure is kept in lastResult and is also returned to the caller.
            return SetStatus(PInvoke.GdipSetCustomLineCapStrokeCaps(nativeCap, startCap, endCap));
        }
    }
}
