/*
 * Loads an image through a COM imaging factory and draws it, with its alpha, onto a Graphics
 * surface through the surface's device context. The image can come from a file path, a byte array,
 * a MemoryStream, an assembly resource or a Bitmap. Each constructor first creates the factory
 * from its CLSID and then assigns the decoded image to the IImage property, which releases any
 * earlier image and reads the width and height into Size. Draw lends the surface's HDC and a RECT
 * to the native Draw call. Dispose releases both COM references once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

namespace EvreRex.Common.AlphaImage
{
    /// <summary>
    /// Bit flags reported in ImageInfo.Flags; values combine with OR, so HasAlpha together with
    /// ColorSpaceRGB reads as 0x0012.
    /// </summary>
    enum ImageFlags
    {
        ImageFlagsNone = 0,

        ImageFlagsScalable = 0x0001,
        ImageFlagsHasAlpha = 0x0002,
        ImageFlagsHasTranslucent = 0x0004,
        ImageFlagsPartiallyScalable = 0x0008,

        // Colorspace info

        ImageFlagsColorSpaceRGB = 0x0010,
        ImageFlagsColorSpaceCMYK = 0x0020,
        ImageFlagsColorSpaceGRAY = 0x0040,
        ImageFlagsColorSpaceYCBCR = 0x0080,
        ImageFlagsColorSpaceYCCK = 0x0100,

        // Image flags

        ImageFlagsHasRealDPI = 0x1000,
        ImageFlagsHasRealPixelSize = 0x2000,

        // Read/write flags

        ImageFlagsReadOnly = 0x00010000,
        ImageFlagsCaching = 0x00020000,
    }

    
    /// <summary>
    /// A structure with sequential layout, so an out parameter receives the native structure. Field
    /// order and types must match it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ImageInfo
    {
        public Guid RawDataFormat;
        public Guid PixelFormat;
        /// <summary>
        /// Width and Height are cast to int by the IImage setter to build Size.
        /// </summary>
        public uint Width;
        public uint Height;
        public float HorizontalResolution;
        public float VerticalResolution;
        public ImageFlags Flags;
    }
    
   

    /// <summary>
    /// COM calls through an IUnknown interface go by declaration order, so the parameterless
    /// members keep the slots of the methods before and between the used ones; reordering or
    /// removing any member shifts every later call.
    /// </summary>
    [Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IImagingFactory
    {
        /// <summary>
        /// With PreserveSig the HRESULT comes back as the int result instead of being raised as an
        /// exception.
        /// </summary>
        [PreserveSig]
        int CreateImageFromFile(string filename , out IImage image);
        /// <summary>
        /// Members without PreserveSig turn a failing HRESULT into an exception.
        /// </summary>
        void CreateImageFromStream();
        [PreserveSig]
        int CreateImageFromBuffer(byte[] buffer, uint size , BufferDisposalFlag disposalFlag , out IImage image);
        void CreateNewBitmap();
        void CreateImageDecoder(ImageDecoderFlag flags , out IImageDecoder decoder);
        void CreateImageDecoderFromStream(ImageDecoderFlag flags , out IImageDecoder decoder);
        void CreateImageEncoder(ImageEncoderFlag flags, out IImageEncoder encoder);
        void CreateImageEncoderFromStream(ImageEncoderFlag flags, out IImageEncoder encoder);
        void CreateImageItemFromFile(string filename, out IImageImageItem item);
    }

    [Guid("58FAE509-8D74-4497-B7AA-3FBA021F0B99")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IImageImageItem
    {
        void CreateImagesFromImageItem();
    }

    [Guid("7282F9CF-D400-4590-AA3A-E678CF0B3C44")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IImage
    {
        /// <summary>
        /// Fills the sequential ImageInfo structure in place.
        /// </summary>
        [PreserveSig]
        int GetImageInfo(out ImageInfo imageInfo);

        [PreserveSig]
        int SetImageFlags();

        /// <summary>
        /// RECT is a class, so it is marshalled as a pointer to its four ints.
        /// </summary>
        [PreserveSig]
        int Draw(IntPtr hdc, [In] RECT dstRect, IntPtr param);

        [PreserveSig]
        int BeginFrame();

        [PreserveSig]
        int EndFrame();

        [PreserveSig]
        int PushIntoSink();

        [PreserveSig]
        int GetThumbnail();

        [PreserveSig]
        int ThumbnailBackground();

        [PreserveSig]
        int CreateRenderer();

        [PreserveSig]
        int RotateFlip();
    }

    /// <summary>
    /// Sequential layout means the field order left, top, right, bottom is the native layout and
    /// must not change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class RECT
    {
        public RECT(){}

        /// <summary>
        /// Right and Bottom are exclusive edges: Rectangle(10, 20, 30, 40) gives left 10, top 20,
        /// right 40, bottom 60.
        /// </summary>
        public RECT(Rectangle rect)
        {
            left = rect.Left;
            top = rect.Top;
            right = rect.Right;
            bottom = rect.Bottom;
        }

        public int left = 0;
        public int top = 0;
        public int right = 0;
        public int bottom = 0; 
    }

    [Guid("327ABDAE-072B-11D3-9D7B-0000F81EF32E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IImageDecoder
    {
        void GetDecoderInfo();
        void GetFormatInfo();
        void FindMatches();
        void CreateImageFromFile(string filename,  out IImageImageItem item);
        void CreateImageFromStream();
        void CreateImageFromBuffer();
    }

    [Guid("327ABDAF-072B-11D3-9D7B-0000F81EF32E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IImageEncoder
    {
        void GetEncoderInfo();
        void GetEncoderFormatInfo();
        void FindMatches();
        void CreateImageInEncoder();
        void WriteImageIntoFile();
    }


    #region Image format enums

    enum ImageDecoderFlag
    {
        ImageDecoderFlagBufferWithExisting = 0x00000000,
        ImageDecoderFlagExclusiveBuffer = 0x00000001
    }

    enum ImageEncoderFlag
    {
        ImageEncoderFlagExclusiveBuffer = 0x00000001
    }

    enum BufferDisposalFlag
    {
        BufferDisposalFlagUnknown = 0x00000000,
        BufferDisposalFlagNone = 0x00000001,
        BufferDisposalFlagGlobalFree = 0x00000002,
        BufferDisposalFlagCoTaskMemFree = 0x00000003
    }

    #endregion

    #region Image class
    internal sealed class AlphaImage : IDisposable
    {
        private IImage m_IImage;
        private Size m_Size;
        private bool m_bDisposed;
        private MemoryStream m_PngImageStream = null;
        /// <summary>
        /// Holds the array handed to CreateImageFromBuffer, so a reference to it lives as long as
        /// this object.
        /// </summary>
        private byte[] m_ByteBuffer;

        private IImagingFactory m_IImagingFactory;


        public AlphaImage()
        {
            m_bDisposed = false;
	        // Every instance creates its own factory, which Dispose releases along with the image.
	        m_IImagingFactory = (IImagingFactory)Activator.CreateInstance( Type.GetTypeFromCLSID( new Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E") ) );
			m_PngImageStream = null;
        }

        public AlphaImage( string sPath )
            : this()
        {
            IImage pIImage;

            // The returned HRESULT is not read; the out value goes through the IImage setter so
            // that Size is filled.
            m_IImagingFactory.CreateImageFromFile( sPath, out pIImage );
			this.IImage = pIImage;
        }

        /// <summary>
        /// The resource stream is cast to MemoryStream, so any other stream type throws
        /// InvalidCastException, and a missing resource (null stream) throws NullReferenceException
        /// at GetBuffer.
        /// </summary>
        public AlphaImage(Assembly assembly, string resourceName)
            : this(((MemoryStream)assembly.GetManifestResourceStream(resourceName)).GetBuffer())
        {

        }
        
        /// <summary>
        /// GetBuffer returns the whole underlying array, which can be longer than the stream's
        /// Length: a 100-byte stream with capacity 256 passes all 256 bytes.
        /// </summary>
        public AlphaImage( MemoryStream aStream )
            : this( aStream.GetBuffer() )
        {

        }

        public AlphaImage( byte[] aData )
            : this()
        {
            m_ByteBuffer = aData;

            IImage pIImage;

            // The size passed is the full array length cast to uint.
            m_IImagingFactory.CreateImageFromBuffer( m_ByteBuffer, (uint)m_ByteBuffer.Length, BufferDisposalFlag.BufferDisposalFlagNone, out pIImage );
			this.IImage = pIImage;
        }

        public AlphaImage(Bitmap aBmp)
            : this()
        {
            MemoryStream stream = new MemoryStream();
            // The Bitmap is re-encoded as BMP; the array taken by GetBuffer stays referenced in
            // m_ByteBuffer after the stream is disposed, with the same capacity-versus-length rule
            // as the MemoryStream constructor.
            aBmp.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);

            m_ByteBuffer = stream.GetBuffer();
            stream.Dispose();

            IImage pIImage;

            m_IImagingFactory.CreateImageFromBuffer( m_ByteBuffer, (uint)m_ByteBuffer.Length, BufferDisposalFlag.BufferDisposalFlagNone, out pIImage );
            this.IImage = pIImage;
        }

        /// <summary>
        /// The m_bDisposed flag makes repeated calls do nothing. bDisposing is not consulted, so
        /// the finalizer path also releases the COM objects and disposes the stream.
        /// </summary>
        public void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)		
	        {
		        if( m_IImage != null )
		        {
                    Marshal.ReleaseComObject(m_IImage);
			        m_IImage = null;
		        }

                if( m_IImagingFactory != null )
                {
                    Marshal.ReleaseComObject( m_IImagingFactory );
                    m_IImagingFactory = null;
                }

                if ((object)m_PngImageStream != null)
                {
                    m_PngImageStream.Dispose();
                    m_PngImageStream = null;
                }

                m_bDisposed = true;		
	        }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose was never called on this object.
        /// </summary>
        ~AlphaImage()
        {
            Dispose(false);
        }

        public Size Size 
        {
            get 
            {
                return m_Size;
            }
        
        }

        public IImage IImage
        {
            get 
            {
                return m_IImage;
            }
            // The old image is released before the new one is stored, so this object owns exactly
            // one image reference at a time; assigning null releases it and sets Size to 0 by 0.
            set 
            {
                if (m_IImage != null)
                {
                    Marshal.ReleaseComObject(m_IImage);
                    m_IImage = null;
                }

                m_IImage = value;
                
                if (m_IImage != null)
                {
                    ImageInfo info;

                    // The HRESULT is not checked, and info is used as returned.
                    m_IImage.GetImageInfo(out info);

                    m_Size = new Size((int)(info.Width), (int)(info.Height));
                }
                else
                {
                    m_Size = new Size(0, 0);
                }
            }
        }

        public void Draw( Graphics surface, Rectangle destination )
        {
            // The Graphics object cannot be drawn on between GetHdc and ReleaseHdc, so the native
            // draw runs inside that window.
            IntPtr surfaceDC = surface.GetHdc();

            RECT dstRect = new RECT(destination);

            // The last argument is passed as IntPtr.Zero; the image is reached through the IImage
            // property.
            IImage.Draw( surfaceDC, dstRect, IntPtr.Zero );
            
            surface.ReleaseHdc(surfaceDC);
        }

    }
    #endregion

}
