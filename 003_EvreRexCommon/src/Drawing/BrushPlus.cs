/*
 * Wraps a native GDI+ brush handle and tracks the outcome of native calls. Any status other than
 * Ok is stored in lastResult and stays there until GetLastStatus reads it and clears it back to
 * Ok. Clone asks GDI+ to copy the handle and wraps the copy in a new BrushPlus. Dispose, whether
 * called directly or from the finalizer, deletes the native brush only while the handle is
 * non-zero.
 */
namespace EvreRex.Common.Drawing
{
    using EvreRex.Common.Drawing.Native;

    #region Brush

    public class BrushPlus : System.IDisposable
    {
        #region Fields

        /// <summary>
        /// The status of the last executed method. 
        /// </summary>
        protected GpStatus lastResult;

        /// <summary>
        /// Internal pointer to the brush. 
        /// </summary>
        internal GpBrush nativeBrush;

        #endregion

        #region Constructors and Destructor
        public BrushPlus()
        {
            // No native brush is created here. NotImplemented is recorded, so the first
            // GetLastStatus call reports it.
            SetStatus(GpStatus.NotImplemented);
        }

        public BrushPlus(GpBrush nativeBrush, GpStatus status)
        {
            lastResult = status;
            SetNativeBrush(nativeBrush);
        }
        #endregion

        #region Methods
        internal virtual BrushPlus Clone()
        {
            GpBrush cloneBrush = new GpBrush();
            SetStatus(PInvoke.GdipCloneBrush(nativeBrush, out cloneBrush));
            // The clone receives this brush's current lastResult. After a successful copy, that
            // value can still be an earlier failure that was never read.
            BrushPlus newBrush = new BrushPlus(cloneBrush, lastResult);

            // If we have out of memory problems.
            if (newBrush == null)
                PInvoke.GdipDeleteBrush(cloneBrush);

            return newBrush;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if ((System.IntPtr)nativeBrush != System.IntPtr.Zero)
            {
                PInvoke.GdipDeleteBrush(nativeBrush);
                // The deleted handle is replaced with a new GpBrush value.
                nativeBrush = new GpBrush();
            }
        }

        ~BrushPlus()
        {
            Dispose(true);
        }

        public GpStatus GetLastStatus()
        {
            GpStatus lastStatus = this.lastResult;
            // Reading clears the status. A second call returns Ok unless another native call has
            // failed in the meantime.
            lastResult = GpStatus.Ok;       // reset the last result. 
            return lastStatus;
        }

        private BrushType GetType()
        {
            BrushType type = BrushType.BrushTypeSolidColor;
            SetStatus(PInvoke.GdipGetBrushType(nativeBrush, out type));
            return type;
        }

        public void SetNativeBrush(GpBrush nativeBrush)
        {
            this.nativeBrush = nativeBrush;
        }
        protected GpStatus SetStatus(GpStatus status)
        {
            // An Ok result never overwrites a stored failure. The argument is returned either way,
            // so callers can still test the result of this one call.
            if (status != GpStatus.Ok)
                return (lastResult = status);

            return status;
        }
        #endregion
    }
    #endregion
}
