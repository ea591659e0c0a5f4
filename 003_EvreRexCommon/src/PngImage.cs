/*
 * Loads a PNG from a file, an embedded resource, a byte array or a MemoryStream, and draws it onto
 * a Graphics with its alpha channel, using one of three device decoders chosen once per process,
 * or a GDI+ Bitmap when not running on Windows CE. Each Load method first clears the previous
 * image and the remembered source. It then either creates an Imaging API image or copies the
 * encoded bytes into unmanaged memory, records where the data came from, and reads the size from
 * the header. With the native or WIC decoder, decoding waits for the first Draw; Decode then frees
 * the encoded bytes, unless DecodeOnDrawing is set, in which case the decoded pixels are freed
 * after each draw and rebuilt on the next. When that mode is switched on, Reload uses the recorded
 * source to refill the encoded bytes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using EvreRex.Common.AlphaImage;

namespace EvreRex.Common
{
    /// <summary>
    /// Graphic object, that can load PNG image and draw it by GDI with transparency support.
    /// PNG image is decoded by Imaging API, WIC or native PNG decoder (PNGNative.dll),
    /// depending on which of them is available on the device.
    /// Can be used in design time, but transparency will not be supported in this time.
    /// </summary>
    public class PngImage : Component, INotifyPropertyChanged
    {
        #region DllImports for native API
        #region DllImports to create file and read all data to byte array
        /// <summary>
        /// Windows CE file API, used only by LoadFromFileToUnmanagedByteArray to read a whole file
        /// directly into the unmanaged encoded buffer through its pointer.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "CreateFile")]
        static extern IntPtr CreateFile(string FileName, uint DesiredAccess,
            uint ShareMode, uint SecurityAttributes, uint CreationDisposition,
                uint FlagsAndAttributes, int hTemplateFile);

        [DllImport("coredll.dll", EntryPoint = "ReadFile")]
        static extern unsafe Boolean ReadFile(IntPtr hFile, void* pBuffer,
           int NumberOfBytesToRead, int* pNumberOfBytesRead, int Overlapped);

        [DllImport("coredll.dll", EntryPoint = "CloseHandle")]
        static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// GENERIC_READ and OPEN_EXISTING are the flags passed to CreateFile; S_OK and E_POINTER
        /// are compared with Imaging API HRESULTs after casting them to uint, and E_POINTER is the
        /// starting value that counts as failure until a call completes.
        /// </summary>
        const uint GENERIC_READ = 0x80000000;
        const uint OPEN_EXISTING = 3;
        const uint S_OK = 0;
        const uint E_POINTER = 0x80004003;
        #endregion

        #region DllImports to work wwith native PNG decoder
        /// <summary>
        /// Native decoder entry points; the code treats a return of 0 as success. DecodeImage
        /// writes pixels into a buffer the caller has already allocated, and reports width, height,
        /// stride and channel count through its out parameters.
        /// </summary>
        [DllImport("PNGNative.dll", SetLastError = true)]
        extern static int DecodeImage(IntPtr ptrEncodedBuffer, int bufferLength,
                                        IntPtr ptrDecodedBuffer, out uint outWidth, out uint outHeight, out uint outStride, out uint outImgChannels);

        /// <summary>
        /// Draw calls DrawImage when the destination size differs from the image size and
        /// DrawImageUnscaled when it matches; the Wic variants below take the same arguments and
        /// are used for pixels decoded through WIC.
        /// </summary>
        [DllImport("PNGNative.dll", SetLastError = true)]
        extern static int DrawImage(IntPtr hdc, int destRectX, int destRectY,
                                    int destRectWidth, int destRectHeight, IntPtr decodedImageBuffer,
                                        int imageWidth, int imageHeight, int imageStride, int imageChannels);

        [DllImport("PNGNative.dll", SetLastError = true)]
        extern static int DrawImageUnscaled(IntPtr hdc, int destX, int destY,
                                                IntPtr decodedImageBuffer,
                                        int imageWidth, int imageHeight, int imageStride, int imageChannels);

        [DllImport("PNGNative.dll", SetLastError = true)]
        extern static int DrawImageWic(IntPtr hdc, int destRectX, int destRectY,
                                    int destRectWidth, int destRectHeight, IntPtr decodedImageBuffer,
                                        int imageWidth, int imageHeight, int imageStride, int imageChannels);

        [DllImport("PNGNative.dll", SetLastError = true)]
        extern static int DrawImageUnscaledWic(IntPtr hdc, int destX, int destY,
                                                IntPtr decodedImageBuffer,
                                        int imageWidth, int imageHeight, int imageStride, int imageChannels);

        /// <summary>
        /// Reads width, height and channel count from the encoded data without decoding it; Decode
        /// uses it to size the pixel buffer and UpdateImageSize uses it to report Size right after
        /// a load.
        /// </summary>
        [DllImport("PNGNative.dll", SetLastError = true)]
        extern static int GetImageInfo(IntPtr ptrEncodedBuffer, int bufferLength,
                                            out uint imageWidth, out uint imageHeight, out uint imageChannels);
        #endregion
        #endregion

        #region Private members
        /// <summary>
        /// On the device with no decoder, ClearImage throws this first, so each Load method fails
        /// before it reads its source.
        /// </summary>
        const string NO_DECODER_EXCEPTION_MESSAGE = "No decoder capable of PNG decoding was edtected. Please check whether appropriate PNGNative.dll, libpngce.dll, zlibce.dll was copied to device.";
        /// <summary>
        /// Encoded PNG bytes in unmanaged memory, used only by the native and WIC paths. Load and
        /// Reload fill it, and Decode frees it after decoding unless DecodeOnDrawing is set.
        /// </summary>
        UnmanagedByteArray m_EncodedDataBuffer;
        /// <summary>
        /// Decoded pixels built by Decode, laid out according to m_DecodedStride and
        /// m_ImageChannels; Draw tests whether it exists to decide if decoding is needed.
        /// </summary>
        UnmanagedByteArray m_DecodedDataBuffer;
        /// <summary>
        /// The remembered sources are this array, m_SourceFile, m_SourceAssembly with
        /// m_SourceResource, and m_SourceStream. ClearSources resets all of them, each Load sets at
        /// most one, and Reload checks them in the order file, array, resource, stream.
        /// </summary>
        byte[] m_SourceByteArray;
        /// <summary>
        /// m_ImageFromFile and m_ImageFromResx back the designer properties; they are kept apart
        /// from m_SourceFile and m_SourceResource, which only the device paths set.
        /// </summary>
        string m_ImageFromFile = string.Empty;
        Assembly m_SourceAssembly;
        string m_SourceFile = string.Empty;
        string m_ImageFromResx = string.Empty;
        string m_SourceResource = string.Empty;
        MemoryStream m_SourceStream;
        /// <summary>
        /// COM image used only when the decoder is the Imaging API; ClearImage and Dispose release
        /// it.
        /// </summary>
        IImage m_ImagingApiImage;
        /// <summary>
        /// Shared by every instance; the ImagingApiFactory getter creates it lazily, and any
        /// instance's Dispose releases it and sets it back to null.
        /// </summary>
        static IImagingFactory m_ImagingApiFactory;
        bool m_bDisposed;
        /// <summary>
        /// Size reported on the device; UpdateImageSize sets it after each load and Decode sets it
        /// again when it decodes.
        /// </summary>
        Size m_Size = Size.Empty;
        string m_Name = string.Empty;
        /// <summary>
        /// Stride and channel count are passed to the native draw calls and must describe the
        /// layout of m_DecodedDataBuffer.
        /// </summary>
        int m_DecodedStride;
        int m_ImageChannels;
        bool m_bUseColorKey;
        bool m_DecodeOnDrawing;
        /// <summary>
        /// GDI+ bitmap that replaces the decoders whenever IsDesignMode is true.
        /// </summary>
        Bitmap m_BmpImageInDesignTimeOnly;
        #endregion

        #region Properties
        /// <summary>
        /// Creates the COM object for the given CLSID on first use and caches it. A failure is
        /// swallowed and null is returned, so the next access tries again; DetectPngDecoder takes
        /// null to mean the Imaging API is unavailable.
        /// </summary>
        static IImagingFactory ImagingApiFactory
        {
            get
            {
                if (m_ImagingApiFactory == null)
                {
                    try
                    {
                        m_ImagingApiFactory = (IImagingFactory)Activator.CreateInstance(System.Type.GetTypeFromCLSID(
                            new Guid(0x327ABDA8, 0x072B, 0x11D3, 0x9D, 0x7B, 0x00, 0x00, 0xF8, 0x1E, 0xF3, 0x2E)));
                    }
                    catch (Exception)
                    {
                    }
                }

                return m_ImagingApiFactory;
            }
        }
        /// <summary>
        /// UseColorKey property must be false, beacuse transparency is used, not ColorKey.
        /// This property exists only for backward compatibility.
        /// </summary>
        [Obsolete("Please remove this line from code, transparent PNG-s are supported, no color key needed.")]
        public bool UseColorKey
        {
            // Only stores the flag and raises PropertyChanged; the value affects no loading or
            // drawing here.
            set
            {
                if (m_bUseColorKey != value)
                {
                    m_bUseColorKey = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("UseColorKey"));
                }
            }
            get
            {
                return m_bUseColorKey;
            }
        }

        /// <summary>
        /// The ShouldSerializeX and ResetX pairs follow the component-model naming pattern. The
        /// designer calls them to decide whether to write a property into generated code and what
        /// Reset restores; returning false here keeps UseColorKey out of generated code.
        /// </summary>
        protected virtual bool ShouldSerializeUseColorKey()
        {
            return false;
        }

        protected virtual void ResetUseColorKey()
        {
            UseColorKey = false;
        }

        /// <summary>
        /// Name of the image resource.
        /// </summary>
        public string ImageFromResx
        {
            // Maps null to an empty string, so ShouldSerializeImageFromResx and bound controls
            // always get a string.
            get
            {
                return (m_ImageFromResx != null) ? m_ImageFromResx : string.Empty;
            }
            set
            {
                // Assembly.GetCallingAssembly gives the assembly whose code invoked this setter,
                // so the resource is looked up there rather than in this library. If the load
                // throws, no notification is raised.
                LoadImageFromAssembly(Assembly.GetCallingAssembly(), value);
                OnPropertyChanged(new PropertyChangedEventArgs("ImageFromResx"));
            }
        }

        protected virtual bool ShouldSerializeImageFromResx()
        {
            return !string.IsNullOrEmpty(ImageFromResx);
        }

        protected virtual void ResetImageFromResx()
        {
            ImageFromResx = string.Empty;
        }

        /// <summary>
        /// Name of the image file.
        /// </summary>
        public string ImageFromFile
        {
            get
            {
                return (m_ImageFromFile != null) ? m_ImageFromFile : string.Empty;
            }
            set
            {
                // Clearing the resource name first means only one of the two image properties
                // holds a value and gets serialized. The file name is stored before loading, so it
                // stays set even if LoadImageFromFile throws.
                m_ImageFromResx = string.Empty;
                m_ImageFromFile = value;
                LoadImageFromFile(value);
                OnPropertyChanged(new PropertyChangedEventArgs("ImageFromFile"));
            }
        }

        protected virtual bool ShouldSerializeImageFromFile()
        {
            return !string.IsNullOrEmpty(ImageFromFile);
        }

        protected virtual void ResetImageFromFile()
        {
            ImageFromFile = string.Empty;
        }

        /// <summary>
        /// Set to true to decode and destroy decoded version of the image only on drawing.
        /// Good for LowMemory devices.
        /// </summary>
        public bool DecodeOnDrawing
        {
            set
            {
                // Switching on calls Reload before the flag changes, because an earlier Decode
                // with the mode off has freed the encoded bytes, and each Draw in this mode must
                // decode them again. Switching off needs no reload: the next Draw decodes once and
                // keeps the pixels. If Reload throws, the flag stays unchanged.
                if (m_DecodeOnDrawing != value)
                {
                    if (!m_DecodeOnDrawing)
                        if (value)
                            Reload();
                    m_DecodeOnDrawing = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DecodeOnDrawing"));
                }
            }
            get
            {
                return m_DecodeOnDrawing;
            }
        }


        protected virtual bool ShouldSerializeDecodeOnDrawing()
        {
            // Serialized only when true, since false is the default.
            return DecodeOnDrawing;
        }

        protected virtual void ResetDecodeOnDrawing()
        {
            DecodeOnDrawing = false;
        }

        /// <summary>
        /// Image size.
        /// </summary>
        public Size Size
        {
            get
            {
                // Off the device, returns the design bitmap's size when there is one. Otherwise it
                // returns m_Size, which stays Size.Empty until a load succeeds on the device.
                if (IsDesignMode && (ImageInDesignerOnly != null))
                    return ImageInDesignerOnly.Size;
                else
                    return m_Size;
            }
        }

        /// <summary>
        /// Size is derived from the loaded image and is never written into generated code.
        /// </summary>
        protected virtual bool ShouldSerializeSize()
        {
            return false;
        }

        /// <summary>
        /// Sets image name.
        /// </summary>
        public string Name
        {
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Name"));
                }
            }
            get
            {
                return m_Name;
            }
        }

        protected virtual bool ShouldSerializeName()
        {
            return !string.IsNullOrEmpty(Name);
        }

        protected virtual void ResetName()
        {
            Name = string.Empty;
        }

        bool IsEncodedBuffer
        {
            get
            {
                // Draw and Decode use these two checks to decide whether decoding is still needed.
                return (m_EncodedDataBuffer != null);
            }
        }

        bool IsDecodedBuffer
        {
            get
            {
                return (m_DecodedDataBuffer != null);
            }
        }

        void DisposeEncodedBuffer()
        {
            if (m_EncodedDataBuffer != null)
            {
                // Each disposer sets its field to null afterwards, so repeated calls do nothing
                // and the Is*Buffer checks turn false.
                m_EncodedDataBuffer.Dispose();
                m_EncodedDataBuffer = null;
            }
        }

        void DisposeDecodedBuffer()
        {
            if (m_DecodedDataBuffer != null)
            {
                m_DecodedDataBuffer.Dispose();
                m_DecodedDataBuffer = null;
            }
        }

        void DisposeImagingComObjects()
        {
            if (m_ImagingApiImage != null)
            {
                // Releases this instance's image, and also the static factory shared by all
                // instances; any later use goes through ImagingApiFactory, which creates a new
                // one.
                Marshal.ReleaseComObject(m_ImagingApiImage);
                m_ImagingApiImage = null;
            }

            if (m_ImagingApiFactory != null)
            {
                Marshal.ReleaseComObject(m_ImagingApiFactory);
                m_ImagingApiFactory = null;
            }
        }

        void DisposeImageInDesigner()
        {
            if (m_BmpImageInDesignTimeOnly != null)
            {
                m_BmpImageInDesignTimeOnly.Dispose();
                m_BmpImageInDesignTimeOnly = null;
            }
        }

        public virtual Bitmap ImageInDesignerOnly
        {
            set
            {
                // Off the device only: the setter disposes the previous bitmap and takes ownership
                // of the new one, so the caller must not dispose it. On the device the setter does
                // nothing and the getter returns null.
                if (IsDesignMode)
                {
                    if (m_BmpImageInDesignTimeOnly != null)
                    {
                        m_BmpImageInDesignTimeOnly.Dispose();
                        m_BmpImageInDesignTimeOnly = null;
                    }

                    m_BmpImageInDesignTimeOnly = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageInDesignerOnly"));
                }
            }
            get
            {
                if (IsDesignMode)
                    return m_BmpImageInDesignTimeOnly;
                return null;
            }
        }

        protected virtual bool ShouldSerializeImageInDesignerOnly()
        {
            // The bitmap is rebuilt from the image properties, so it is never serialized.
            return false;
        }
        #endregion

        #region Overriden methods
        public PngImage()
        {
            m_bDisposed = false;
        }

        static PngImage()
        {
            // Runs once before the first use of the type, so every instance shares the decoder
            // chosen here.
            DetectPngDecoder();
        }

        bool IsDesignMode
        {
            get
            {
                // Design mode here means any platform other than Windows CE, so a desktop program
                // using this class also takes the Bitmap paths.
                return !(System.Environment.OSVersion.Platform == PlatformID.WinCE);
            }
        }

        /// <summary>
        /// Loads image from file. It will be decoded before its drawing.
        /// </summary>
        /// <param name="fileName">Path of the image relative to the application folder, e.g. MyFolder/image.png</param>
        public void LoadImageFromFile(string fileName)
        {
            // Clearing first means a failed load leaves no image rather than the previous one; on
            // the device with no decoder, ClearImage throws here.
            ClearImage();
            ClearSources();

            if (IsDesignMode)
            {
                string fileNameOnly = string.Empty;

                try
                {
                    // Only the file name part is used; the designer helper resolves it to an
                    // absolute path, for example "MyFolder/image.png" becomes "image.png".
                    // Exceptions from that helper are not caught in this method.
                    fileNameOnly = Path.GetFileName(fileName);
                }
                catch (Exception e)
                {
                    throw new Exception("Can't get name of the file from the string. (design-time)", e);
                }

                if (string.IsNullOrEmpty(fileNameOnly))
                    throw new Exception("File name is empty. (design-time)");

                bool bImageCreated = false;

                string designFileName = GetDesignTimePathForFile(fileNameOnly);
                if (!string.IsNullOrEmpty(designFileName) && File.Exists(designFileName))
                {
                    try
                    {
                        ImageInDesignerOnly = new Bitmap(designFileName);
                        bImageCreated = true;
                    }
                    catch
                    {
                        bImageCreated = false;
                    }
                }

                if (!bImageCreated)
                    throw new Exception("Can't create Bitmap from the file " + designFileName + ". (design-time)");
            }
            else
            {
                // The stored m_SourceFile stays relative, so Reload resolves it against the
                // application folder again.
                string filePath = GetRuntimePathForFile(fileName);

                if (PngDecoderType == PngDecoder.ImagingApi)
                {
                    // The HRESULT is cast to uint so that failure codes compare with the unsigned
                    // S_OK.
                    uint hresult = (uint)ImagingApiFactory.CreateImageFromFile(filePath, out m_ImagingApiImage);
                    if ((hresult != S_OK) || (m_ImagingApiImage == null))
                    {
                        m_SourceFile = string.Empty;
                        throw new Exception("Can't create IImage image from file " + filePath + ".");
                    }

                    m_SourceFile = fileName;
                }
                else if (PngDecoderType == PngDecoder.LibPNG || PngDecoderType == PngDecoder.WIC)
                {
                    // Reads the whole file into m_EncodedDataBuffer; decoding is left to the first
                    // Draw.
                    if (LoadFromFileToUnmanagedByteArray(filePath))
                    {
                        m_SourceFile = fileName;
                    }
                    else
                    {
                        m_SourceFile = string.Empty;
                        throw new Exception("Can't load data to memory from file.");
                    }
                }
                else
                {
                    throw new Exception(NO_DECODER_EXCEPTION_MESSAGE);
                }

                // Reads the size from the image header now, so Size is valid before the first
                // Draw.
                UpdateImageSize();
            }
        }

        /// <summary>
        /// Backward compatibility; we implement an inherited package with custom property serializer.
        /// </summary>
        public virtual void SetImageFromResx(Assembly callingAssembly, string resourceName)
        {
            LoadImageFromAssembly(callingAssembly, resourceName);
        }

        /// <summary>
        /// Can be used to set PNG image as Resource.
        /// Data will be loaded from resource into byte array and this byte array will be used to decode image
        /// by Imaging API or PNG native decoder.
        /// </summary>
        /// <param name="resourceAssembly">Resources may be compiled in the different assemblies, so they must be loaded
        /// from the desired assembly.</param>
        /// <param name="resourceName">Name of the resource. Same string as should be passed to statement "Assembly.GetCallingAssembly().GetManifestResourceStream(name)"</param>
        public void LoadImageFromAssembly(Assembly resourceAssembly, string resourceName)
        {
            ClearImage();
            ClearSources();
            // Switches the property state from file to resource, so only ImageFromResx is
            // serialized from now on.
            m_ImageFromFile = string.Empty;
            m_ImageFromResx = resourceName;

            if (IsDesignMode)
            {
                string designtimeResourceFilePath = string.Empty;

                bool bImageCreated = false;

                bool canCheckResourceAssembly = true;

                try
                {
                    // Off the device, the designer helper first resolves the resource name as a
                    // file path. If its assembly cannot be loaded, the exception is caught here
                    // and the embedded resource is tried instead.
                    designtimeResourceFilePath = GetDesignTimePathForFile(resourceName);
                }
                catch
                {
                    canCheckResourceAssembly = false;
                    //catch may be empty here, designer external dll may be not loaded;
                    //it does not mean, that image can't be imported by Getmanifestresource;
                    //exception will be thrown later.
                }

                if (canCheckResourceAssembly)
                {
                    // If the path exists but the Bitmap constructor fails,
                    // canCheckResourceAssembly stays true while bImageCreated is false, so the
                    // resource fallback is skipped and the method throws at the end.
                    if (File.Exists(designtimeResourceFilePath))
                    {
                        try
                        {
                            ImageInDesignerOnly = new Bitmap(designtimeResourceFilePath);
                            bImageCreated = true;
                        }
                        catch
                        {
                            bImageCreated = false;
                        }
                    }
                    else
                    {
                        canCheckResourceAssembly = false;
                    }
                }

                string foundResourceName = string.Empty;
                if (!canCheckResourceAssembly && !bImageCreated)
                {
                    try
                    {
                        // SearchResource maps the name to a full manifest name. Setting
                        // bImageCreated here only means the search did not throw; the bitmap
                        // itself is built below.
                        foundResourceName = SearchResource(resourceAssembly, resourceName);
                        bImageCreated = true;
                    }
                    catch
                    {
                        bImageCreated = false;
                    }
                }

                // With a null assembly or an empty name, the search returns an empty string and
                // this step is skipped while bImageCreated stays true, so the method returns with
                // no design image and no exception.
                if (bImageCreated && !string.IsNullOrEmpty(foundResourceName) && resourceAssembly != null)
                {
                    try
                    {
                        Stream fileStream = resourceAssembly.GetManifestResourceStream(foundResourceName);
                        ImageInDesignerOnly = new Bitmap(fileStream);
                    }
                    catch
                    {
                        bImageCreated = false;
                    }
                }

                if (!bImageCreated)
                {
                    throw new Exception("Can't create design-time image from the resource " + resourceName +
                        " from assembly " + resourceAssembly.FullName + ".");
                }
            }
            else
            {
                if (PngDecoderType == PngDecoder.ImagingApi)
                {
                    bool bImageCreatedMemoryStream = false;
                    MemoryStream memStreamImage = null;
                    string foundResourceName = SearchResource(resourceAssembly, resourceName);

                    try
                    {
                        // The as-cast means a resource stream that is not a MemoryStream yields
                        // null, and the method then throws below.
                        memStreamImage = resourceAssembly.GetManifestResourceStream(foundResourceName) as MemoryStream;
                        bImageCreatedMemoryStream = true;
                    }
                    catch
                    {
                        bImageCreatedMemoryStream = false;
                    }

                    if (memStreamImage != null && bImageCreatedMemoryStream != false)
                    {
                        // Starting at E_POINTER means any path where CreateImageFromBuffer does
                        // not complete still fails the S_OK check.
                        uint hresult = E_POINTER;
                        try
                        {
                            // GetBuffer returns the stream's underlying array, which can be longer
                            // than the data written to it; the whole array is passed along.
                            byte[] arrByte = memStreamImage.GetBuffer();
                            hresult = (uint)ImagingApiFactory.CreateImageFromBuffer(arrByte, (uint)arrByte.Length, BufferDisposalFlag.BufferDisposalFlagNone, out m_ImagingApiImage);
                            bImageCreatedMemoryStream = true;
                        }
                        catch
                        {
                            bImageCreatedMemoryStream = false;
                        }

                        if (hresult != S_OK)
                        {
                            bImageCreatedMemoryStream = false;
                        }
                    }
                    else
                    {
                        bImageCreatedMemoryStream = false;
                    }

                    if (!bImageCreatedMemoryStream)
                    {
                        throw new Exception("Can't create image by imaging API from resource " + resourceName +
                            " from assembly " + resourceAssembly.FullName + ".");
                    }

                    // The name the caller gave is stored, not the found manifest name, so Reload
                    // runs SearchResource again.
                    m_SourceAssembly = resourceAssembly;
                    m_SourceResource = resourceName;
                }
                else if (PngDecoderType == PngDecoder.LibPNG || PngDecoderType == PngDecoder.WIC)
                {
                    string foundResourceName = SearchResource(resourceAssembly, resourceName);
                    // A resource that is not a MemoryStream leaves the encoded buffer null while
                    // this still returns true; UpdateImageSize below then throws because no
                    // encoded data exists.
                    if (LoadFromResourceToUnmanagedByteArray(resourceAssembly, foundResourceName))
                    {
                        m_SourceAssembly = resourceAssembly;
                        m_SourceResource = resourceName;
                    }
                    else
                    {
                        m_SourceAssembly = null;
                        m_SourceResource = string.Empty;
                        throw new Exception("Can't load image data to buffer from resource " + resourceName +
                            " from assembly " + resourceAssembly.FullName + ".");
                    }
                }
                else
                {
                    throw new Exception(NO_DECODER_EXCEPTION_MESSAGE);
                }

                UpdateImageSize();
            }
        }

        /// <summary>
        /// Loads data to encoded image data buffer (memory pointer), if another image was decoded,
        /// decoded data buffer is being disposed. From buffer image will be decoded into
        /// decoded image data buffer before its drawing.
        /// </summary>
        /// <param name="sourceByteArray">Encoded PNG image in the byte array.</param>
        public void LoadImageFromArray(byte[] sourceByteArray)
        {
            ClearImage();
            ClearSources();

            if (IsDesignMode)
            {
                try
                {
                    using (MemoryStream memStreamImage = new MemoryStream(sourceByteArray))
                    {
                        // The bitmap is assigned to the field directly, so no PropertyChanged is
                        // raised for ImageInDesignerOnly, and the caught exception is not kept as
                        // the inner exception.
                        m_BmpImageInDesignTimeOnly = new Bitmap(memStreamImage);
                    }
                }
                catch (Exception)
                {
                    throw new Exception("Can't create design-time image from byte array. (design-time)");
                }
            }
            else
            {
                if (PngDecoderType == PngDecoder.ImagingApi)
                {
                    // m_SourceByteArray is not recorded on this path, so Reload finds no array to
                    // reload from.
                    uint hresult = (uint)ImagingApiFactory.CreateImageFromBuffer(sourceByteArray, (uint)sourceByteArray.Length,
                        BufferDisposalFlag.BufferDisposalFlagNone, out m_ImagingApiImage);
                    if (hresult != S_OK)
                        throw new Exception("Can't create image by imaging API from byte array. Error code: " + hresult.ToString());
                }
                else if (PngDecoderType == PngDecoder.LibPNG || PngDecoderType == PngDecoder.WIC)
                {
                    // The bytes are copied into unmanaged memory, and the same array reference is
                    // kept so Reload can copy it again.
                    if (LoadFromByteArrayToUnmanagedByteArray(sourceByteArray))
                    {
                        m_SourceByteArray = sourceByteArray;
                    }
                    else
                    {
                        m_SourceByteArray = null;
                        throw new Exception("Can't load image data from byte array.");
                    }
                }
                else
                {
                    throw new Exception(NO_DECODER_EXCEPTION_MESSAGE);
                }

                UpdateImageSize();
            }
        }

        /// <summary>
        /// Off the device, builds a Bitmap from the stream. On the device, both decoder paths read
        /// the stream's underlying array through GetBuffer, which throws for a stream created over
        /// an array that is not publicly visible; that exception is caught, and no image is loaded.
        /// </summary>
        public void LoadImageFromStream(MemoryStream memoryStream)
        {
            ClearImage();
            ClearSources();

            if (IsDesignMode)
            {
                try
                {
                    ImageInDesignerOnly = new Bitmap(memoryStream);
                }
                catch (Exception e)
                {
                    throw new Exception("Can't create design-time image from MemoryStream.", e);
                }
            }
            else
            {
                if (PngDecoderType == PngDecoder.ImagingApi)
                {
                    bool bStreamLoaded = false;
                    byte[] arrByte = null;
                    try
                    {
                        arrByte = memoryStream.GetBuffer();
                        bStreamLoaded = true;
                    }
                    catch
                    {
                        bStreamLoaded = false;
                    }

                    if (bStreamLoaded && arrByte != null)
                    {
                        // Only the native and WIC path below records m_SourceStream, so Reload
                        // cannot rebuild an image loaded through this branch.
                        ImagingApiFactory.CreateImageFromBuffer(arrByte, (uint)arrByte.Length,
                                                                BufferDisposalFlag.BufferDisposalFlagNone,
                                                                out m_ImagingApiImage);
                    }
                }
                else if (PngDecoderType == PngDecoder.LibPNG || PngDecoderType == PngDecoder.WIC)
                {
                    bool bStreamLoaded = false;
                    byte[] arrByte = null;
                    try
                    {
                        arrByte = memoryStream.GetBuffer();
                        bStreamLoaded = true;
                    }
                    catch
                    {
                        bStreamLoaded = false;
                    }

                    // If GetBuffer failed, nothing is loaded and no exception is thrown here;
                    // UpdateImageSize then throws because the encoded buffer is null.
                    if (bStreamLoaded && arrByte != null)
                    {
                        if (LoadFromByteArrayToUnmanagedByteArray(arrByte))
                        {
                            m_SourceStream = memoryStream;
                        }
                        else
                        {
                            m_SourceStream = null;
                            throw new Exception("Can't load image data from MemoryStream.");
                        }
                    }
                }
                else
                {
                    throw new Exception(NO_DECODER_EXCEPTION_MESSAGE);
                }

                UpdateImageSize();
            }
        }

        /// <summary>
        /// Draws encoded PNG image, that is in memory, to desinationRectangle.
        /// </summary>
        public void Draw(Graphics gfx, Rectangle destinationRectangle)
        {
            // Off the device, the design bitmap is scaled from its full bounds into the rectangle.
            // With no design bitmap the code falls through, and because the decoder is always None
            // off the device, it reaches the final throw.
            if ((IsDesignMode) && (this.ImageInDesignerOnly != null))
            {
                try
                {
                    gfx.DrawImage(ImageInDesignerOnly,
                                    destinationRectangle,
                                    new Rectangle(0, 0, ImageInDesignerOnly.Width, ImageInDesignerOnly.Height),
                                    GraphicsUnit.Pixel);
                }
                catch (Exception e)
                {
                    throw new Exception("Can't draw the image. (design-time)", e);
                }
            }
            else
            {
                if (PngDecoderType == PngDecoder.ImagingApi)
                {
                    if (m_ImagingApiImage != null)
                    {
                        try
                        {
                            // GetHdc locks the Graphics until ReleaseHdc, so no Graphics calls may
                            // be made in between.
                            IntPtr hdc = gfx.GetHdc();
                            RECT rectDraw = new RECT(destinationRectangle);
                            m_ImagingApiImage.Draw(hdc, rectDraw, IntPtr.Zero);
                            gfx.ReleaseHdc(hdc);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Can't draw the image by imaging API.", e);
                        }
                    }
                }
                else if (PngDecoderType == PngDecoder.LibPNG || PngDecoderType == PngDecoder.WIC)
                {
                    //forces decoding of the image, if its not decoded yet, e.g. decode on drawing.
                    if (!IsDecodedBuffer)
                        Decode();

                    // Decode can return without building pixels and without throwing, for example
                    // when there are no encoded bytes or WIC cannot read the header; in that case
                    // nothing is drawn.
                    if (IsDecodedBuffer)
                    {
                        IntPtr hdc = gfx.GetHdc();
                        try
                        {
                            // For a 32x32 image, a 64x64 rectangle takes the scaled call, while a
                            // 32x32 rectangle at (10,10) takes the unscaled call at (10,10).
                            if (destinationRectangle.Width != Size.Width || destinationRectangle.Height != Size.Height)
                            {
                                if (PngDecoderType == PngDecoder.LibPNG)
                                {
                                    DrawImage(hdc, destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width,
                                        destinationRectangle.Height, m_DecodedDataBuffer.ByteArray, Size.Width, Size.Height,
                                        m_DecodedStride, m_ImageChannels);
                                }
                                else if (PngDecoderType == PngDecoder.WIC)
                                {
                                    DrawImageWic(hdc, destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width,
                                        destinationRectangle.Height, m_DecodedDataBuffer.ByteArray, Size.Width, Size.Height,
                                        m_DecodedStride, m_ImageChannels);
                                }
                            }
                            else
                            {
                                if (PngDecoderType == PngDecoder.LibPNG)
                                {
                                    DrawImageUnscaled(hdc, destinationRectangle.X, destinationRectangle.Y, m_DecodedDataBuffer.ByteArray,
                                        Size.Width, Size.Height, m_DecodedStride, m_ImageChannels);
                                }
                                else if (PngDecoderType == PngDecoder.WIC)
                                {
                                    DrawImageUnscaledWic(hdc, destinationRectangle.X, destinationRectangle.Y, m_DecodedDataBuffer.ByteArray,
                                        Size.Width, Size.Height, m_DecodedStride, m_ImageChannels);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Can't draw PNG image.", e);
                        }
                        finally
                        {
                            //graphics must be released anyway!
                            gfx.ReleaseHdc(hdc);
                        }
                    }
                }
                else
                {
                    // Reached on the device with no decoder, and off the device whenever no design
                    // bitmap is loaded.
                    throw new Exception("Can't draw PNG image, because decoded image buffer is not present.");
                }

                // In this mode the pixels are freed after every draw; Decode has kept the encoded
                // bytes, so the next Draw decodes them again.
                if (DecodeOnDrawing)
                {
                    DisposeDecodedBuffer();
                }
            }
        }

        /// <summary>
        /// Builds m_DecodedDataBuffer from m_EncodedDataBuffer with the selected decoder and
        /// updates size, stride and channel count. Draw calls it when no pixels exist. Afterwards
        /// it frees the encoded bytes unless DecodeOnDrawing is set.
        /// </summary>
        void Decode()
        {
            if (m_EncodedDataBuffer != null)
            {
                // Frees any previous pixels before allocating a buffer for the new ones.
                DisposeDecodedBuffer();

                uint width = 0, height = 0, stride = 0, imgChannels = 0;

                if (PngDecoderType == PngDecoder.LibPNG)
                {
                    uint externalImageWidth, externalImageHeight, externalImageChannels;
                    int hresult = -1;
                    int decodeHresult = -1;

                    hresult = GetImageInfo(m_EncodedDataBuffer.ByteArray, m_EncodedDataBuffer.Length,
                        out externalImageWidth, out externalImageHeight, out externalImageChannels);

                    if (hresult == 0)
                    {
                        // The buffer assumes tightly packed rows; for example, 20x10 pixels with 4
                        // channels gives 800 bytes and a stride of 80.
                        int bufferSize = (int)(externalImageWidth * externalImageHeight * externalImageChannels);
                        int packedStride = (int)(externalImageWidth * externalImageChannels);
                        m_DecodedDataBuffer = new UnmanagedByteArray(bufferSize);

                        decodeHresult = DecodeImage(m_EncodedDataBuffer.ByteArray, m_EncodedDataBuffer.Length, m_DecodedDataBuffer.ByteArray,
                            out width, out height, out stride, out imgChannels);

                        if (decodeHresult == 0)
                        {
                            m_Size = new Size((int)externalImageWidth, (int)externalImageHeight);
                            m_DecodedStride = packedStride;
                        }
                    }

                    if ((hresult != 0) || (decodeHresult != 0))
                    {
                        // The header error is reported ahead of the decode error, so the message
                        // names the first step that failed.
                        int hresultErr = (hresult != 0) ? hresult : decodeHresult;
                        throw new Exception("Can't decode PNG image by PNGNative.dll. Error code returned from DecodeImage function: " + hresultErr.ToString() + ".");
                    }
                    else
                    {
                        // On success, the width, height, stride and channel count reported by
                        // DecodeImage replace the values computed from the header.
                        m_Size = new Size((int)width, (int)height);
                        m_DecodedStride = (int)stride;
                        m_ImageChannels = (int)imgChannels;
                    }
                }
                else if ((PngDecoderType == PngDecoder.WIC) &&
                        (EvreRex.Common.WIC.GetImageInfo(m_EncodedDataBuffer.ByteArray, m_EncodedDataBuffer.Length, out m_ImageChannels, out m_Size)))
                {
                    // The WIC.GetImageInfo call in the condition writes m_ImageChannels and m_Size
                    // directly. If it returns false, this branch is skipped and no pixel buffer or
                    // exception results. The size is computed the same way, for example 16x16 with
                    // 4 channels gives 1024 bytes and a stride of 64.
                    m_DecodedDataBuffer = new UnmanagedByteArray(Size.Width * Size.Height * m_ImageChannels);
                    m_DecodedStride = m_Size.Width * m_ImageChannels;

                    if (!EvreRex.Common.WIC.DecodeImage(m_EncodedDataBuffer.ByteArray, m_EncodedDataBuffer.Length,
                                    m_DecodedDataBuffer.ByteArray, m_DecodedDataBuffer.Length))
                    {
                        // The pixels are freed before throwing, so the next Draw tries to decode
                        // again instead of drawing a half-filled buffer.
                        DisposeDecodedBuffer();
                        throw new Exception("Can't decode PNG image by WIC.");
                    }
                }
            }

            // With the mode off, the decoded pixels become the only copy of the image; turning
            // DecodeOnDrawing on later must therefore go through Reload.
            if (!DecodeOnDrawing)
                DisposeEncodedBuffer();
        }

        /// <summary>
        /// This method is used to reload encoded image, 
        /// when decode on drawing is set to true,
        /// and next Draw call is being called; because decoded image is decleted after drawing.
        /// </summary>
        void Reload()
        {
            // On the Imaging API path, reruns the public Load method for whichever source was
            // recorded, checked in the order file, array, resource, stream. With no recorded
            // source it does nothing.
            if (PngDecoderType == PngDecoder.ImagingApi)
            {
                if (!string.IsNullOrEmpty(m_SourceFile))
                {
                    LoadImageFromFile(m_SourceFile);
                    return;
                }
                else if (m_SourceByteArray != null)
                {
                    LoadImageFromArray(m_SourceByteArray);
                    return;
                }
                else if (m_SourceAssembly != null && !string.IsNullOrEmpty(m_SourceResource))
                {
                    LoadImageFromAssembly(m_SourceAssembly, m_SourceResource);
                    return;
                }
                else if (m_SourceStream != null)
                {
                    LoadImageFromStream(m_SourceStream);
                    return;
                }
            }
            else if (PngDecoderType == PngDecoder.LibPNG || PngDecoderType == PngDecoder.WIC)
            {
                // The native and WIC path refills only the encoded buffer, without ClearImage. Any
                // pixels still held are drawn once by the next Draw and then freed, and the Draw
                // after that decodes from the refilled bytes.
                if (!string.IsNullOrEmpty(m_SourceFile))
                {
                    string filePath = GetRuntimePathForFile(m_SourceFile);
                    if (!LoadFromFileToUnmanagedByteArray(filePath))
                    {
                        string oldFilePathName = m_SourceFile;
                        m_SourceFile = string.Empty;
                        throw new Exception("Can't reload the image from the file " + oldFilePathName + ".");
                    }
                }
                else if (m_SourceByteArray != null)
                {
                    if (!LoadFromByteArrayToUnmanagedByteArray(m_SourceByteArray))
                    {
                        m_SourceByteArray = null;
                        throw new Exception("Can't reload the image from the byte array.");
                    }
                }
                else if ((m_SourceAssembly != null) && !string.IsNullOrEmpty(m_SourceResource))
                {
                    // The stored name is the one the caller gave, so it is mapped to the manifest
                    // name again before reading.
                    if (!LoadFromResourceToUnmanagedByteArray(m_SourceAssembly, SearchResource(m_SourceAssembly, m_SourceResource)))
                    {
                        string assemblyName = m_SourceAssembly.FullName;
                        string resourceName = m_SourceResource;
                        m_SourceAssembly = null;
                        m_SourceResource = null;
                        throw new Exception("Can't reload the image from resource " + resourceName + " from assembly " + assemblyName + ".");
                    }
                }
                else if (m_SourceStream != null)
                {
                    // A stream goes through the full LoadImageFromStream, which clears the image
                    // and records the same stream again.
                    LoadImageFromStream(m_SourceStream);
                    return;
                }
            }
            else
            {
                throw new Exception(NO_DECODER_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        /// Reads a whole file into a new m_EncodedDataBuffer sized to the file length, and returns
        /// ReadFile's result. It returns false when the file is missing, too large, or cannot be
        /// opened.
        /// </summary>
        unsafe bool LoadFromFileToUnmanagedByteArray(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
                return false;

            FileInfo fileInfo = new FileInfo(filePath);
            // UnmanagedByteArray and ReadFile both take an int length, so larger files are
            // rejected.
            if (fileInfo.Length > int.MaxValue)
                return false;

            m_EncodedDataBuffer = new UnmanagedByteArray((int)fileInfo.Length);

            // A share mode of 0 opens the file exclusively while it is being read.
            IntPtr hFile = CreateFile(filePath, GENERIC_READ, 0, 0, OPEN_EXISTING, 0, 0);
            if (hFile != IntPtr.Zero)
            {
                int NumberOfBytesRead = 0;
                bool bResult = ReadFile(hFile, m_EncodedDataBuffer.ByteArray.ToPointer(),
                    m_EncodedDataBuffer.Length, &NumberOfBytesRead, 0);
                // The handle is closed whether or not ReadFile succeeded.
                CloseHandle(hFile);

                return bResult;
            }

            return false;
        }

        bool LoadFromByteArrayToUnmanagedByteArray(byte[] pngBuffer)
        {
            // A null or empty array returns false, and the callers turn that into an exception.
            if (pngBuffer != null && pngBuffer.Length > 0)
            {
                m_EncodedDataBuffer = new UnmanagedByteArray(pngBuffer);
                return true;
            }
            else
            {
                return false;
            }
        }

        bool LoadFromResourceToUnmanagedByteArray(Assembly resourceAssembly, string resourceName)
        {
            bool bResult = false;
            // Returns false for a null assembly, an empty name, or an exception while reading the
            // resource.
            if (resourceAssembly != null && !string.IsNullOrEmpty(resourceName))
            {
                try
                {
                    MemoryStream ms = resourceAssembly.GetManifestResourceStream(resourceName) as MemoryStream;
                    if (ms != null)
                    {
                        // GetBuffer hands over the whole underlying array, which can be longer
                        // than the resource data.
                        this.m_EncodedDataBuffer = new UnmanagedByteArray(ms.GetBuffer());
                    }
                    bResult = true;
                }
                catch
                {
                    bResult = false;
                }
            }
            else
            {
                bResult = false;
            }

            return bResult;
        }

        void ClearSources()
        {
            // m_SourceFile becomes null rather than empty; every check on it uses
            // string.IsNullOrEmpty, so both values mean no file.
            m_SourceFile = null;
            m_SourceAssembly = null;
            m_SourceResource = string.Empty;
            m_SourceStream = null;
            m_SourceByteArray = null;
        }

        /// <summary>
        /// Off the device, frees the design bitmap. On the device, it releases whatever the current
        /// decoder holds, and throws when there is no decoder, which makes every Load fail at its
        /// first step.
        /// </summary>
        void ClearImage()
        {
            //clears dependent GDI and Imaging API objects.
            if (IsDesignMode)
            {
                DisposeImageInDesigner();
            }
            else if (PngDecoderType == PngDecoder.ImagingApi)
            {
                if (m_ImagingApiImage != null)
                {
                    Marshal.ReleaseComObject(m_ImagingApiImage);
                    m_ImagingApiImage = null;
                }
            }
            else if (PngDecoderType == PngDecoder.LibPNG || PngDecoderType == PngDecoder.WIC)
            {
                DisposeDecodedBuffer();
                DisposeEncodedBuffer();
            }
            else
            {
                throw new Exception(NO_DECODER_EXCEPTION_MESSAGE);
            }
        }
        #endregion

        #region Design process
        string GetDesignTimePathForFile(string fileName)
        {
            // Loads the designer helper assembly by its strong name and calls its static
            // GetFileAbsolutePath through reflection. This throws if the assembly cannot be
            // loaded, and also if the type is missing, because GetMethod is then called on a null
            // type.
            Assembly designerMethodsAssembly = Assembly.Load("EvreRex.Common.Designer.CF39, Version=3.9.0.1, Culture=neutral, PublicKeyToken=d07520d8a3e7b282");

            Type typeDesignTimePath = designerMethodsAssembly.GetType("EvreRex.Common.DesignTimePath");
            System.Reflection.MethodInfo info = typeDesignTimePath.GetMethod("GetFileAbsolutePath");

            string designFileName = (string)info.Invoke(null, new object[] { fileName });

            return designFileName;
        }
        #endregion

        #region Prepare data
        /// <summary>
        /// Combines the application folder path with the file name.
        /// </summary>
        static string GetRuntimePathForFile(string fileName)
        {
            // Path.Combine returns fileName unchanged when it is already rooted, so absolute paths
            // pass through.
            return Path.Combine(Common.Environment.EnvironmentInformation.GetAppPath(), fileName);
        }

        /// <summary>
        /// Maps a short name to a manifest resource name. An exact match is returned as given.
        /// Otherwise the first name that starts with the given name, or has it right after a '.',
        /// is returned; for example "image.png" matches "App.Images.image.png". With no match the
        /// input is returned unchanged, and a null assembly or empty name gives an empty string.
        /// </summary>
        string SearchResource(Assembly assembly, string aResourceName)
        {
            if (string.IsNullOrEmpty(aResourceName) || assembly == null)
                return string.Empty;

            string[] resourceNames = assembly.GetManifestResourceNames();
            foreach (string name in resourceNames)
            {
                if (name.Equals(aResourceName))
                    return aResourceName;
                int pos = name.IndexOf(aResourceName);
                // && binds tighter than ||, and a match at position 0 is taken by the first
                // clause, so name[pos - 1] is only read when pos is at least 1.
                if (pos > -1 && pos == 0 || (pos > -1 && name[pos - 1] == '.'))
                    return name;
            }

            return aResourceName;
        }
        #endregion

        #region Library functions
        static bool IsPngNativeDllPresent
        {
            get
            {
                // All three DLLs must be in the application folder for the native decoder to be
                // chosen.
                return (File.Exists(GetRuntimePathForFile(@"PNGNative.dll")) &&
                        File.Exists(GetRuntimePathForFile(@"lpngce.dll")) &&
                        File.Exists(GetRuntimePathForFile(@"zlibce.dll")));
            }
        }
        #endregion

        #region Type of PNG decoder used to decode images
        /// <summary>
        /// None is the value off the device and on devices where no decoder was found.
        /// </summary>
        public enum PngDecoder { None = 0, ImagingApi = 1, WIC = 2, LibPNG = 3 };

        /// <summary>
        /// Read-only and fixed for the process, since only the static constructor writes the
        /// backing field.
        /// </summary>
        public static PngDecoder PngDecoderType
        {
            get
            {
                return m_PngDecoderType;
            }
        }

        protected virtual bool ShouldSerializePngDecoderType()
        {
            return false;
        }

        /// <summary>
        /// Reads width, height and, for the native decoders, channel count from the loaded image
        /// without decoding it. It does nothing off the device. On the device it throws when the
        /// loaded data cannot be read, or when there is neither an Imaging API image nor an encoded
        /// buffer.
        /// </summary>
        void UpdateImageSize()
        {
            if (!IsDesignMode)
            {
                if ((PngDecoderType == PngDecoder.ImagingApi) && (m_ImagingApiImage != null))
                {
                    ImageInfo info;
                    // The Imaging API reports size only; the channel count is needed only by the
                    // native draw calls.
                    uint hresult = (uint)m_ImagingApiImage.GetImageInfo(out info);
                    if (hresult != S_OK)
                        throw new Exception("Can't get image size by imageing API. Error code: " + hresult.ToString());
                    m_Size = new Size((int)info.Width, (int)info.Height);
                    return;
                }
                else if (m_EncodedDataBuffer != null)
                {
                    if (PngDecoderType == PngDecoder.LibPNG)
                    {
                        uint width, height, imgChannels;
                        int hresult = GetImageInfo(m_EncodedDataBuffer.ByteArray, m_EncodedDataBuffer.Length,
                                out width, out height, out imgChannels);
                        if (hresult == 0)
                        {
                            m_Size = new Size((int)width, (int)height);
                            m_ImageChannels = (int)imgChannels;
                            return;
                        }
                        else
                            throw new Exception("Can't retrieve image info from the encoded image data buffer by PNGNative.dll. Erro code from function GetImageInfo: " + hresult.ToString());
                    }
                    else if (PngDecoderType == PngDecoder.WIC)
                    {
                        int imgChannels = 0;
                        Size sizeOut = Size.Empty;
                        if (EvreRex.Common.WIC.GetImageInfo(m_EncodedDataBuffer.ByteArray, m_EncodedDataBuffer.Length, out imgChannels, out sizeOut))
                        {
                            m_Size = sizeOut;
                            m_ImageChannels = imgChannels;
                            return;
                        }

                        throw new Exception("Can't retrieve image info from the encoded image data buffer by WIC.");
                    }
                }
                else
                {
                    // Also reached on the Imaging API path when no COM image was created, for
                    // example when GetBuffer failed in LoadImageFromStream.
                    throw new Exception("Can't update image size.");
                }

            }
        }

        /// <summary>
        /// Picks the decoder once per process, from the static constructor. The order of preference
        /// is: the Imaging API unless Environment.WinCESettings.UsePngLibrary is set, then WIC,
        /// then PNGNative.dll with its helper DLLs. If none is found the type stays None, and every
        /// load, clear or draw on the device throws. Off the device nothing is probed.
        /// </summary>
        static void DetectPngDecoder()
        {
            m_PngDecoderType = PngDecoder.None;

            // The decoders are device components; elsewhere images take the Bitmap paths, and
            // probing the COM factories would only fail (under Mono it ends the process).
            if (System.Environment.OSVersion.Platform != PlatformID.WinCE)
                return;

            // Reading ImagingApiFactory here creates and caches the shared factory as a side
            // effect, so later loads reuse that instance.
            if (!Environment.WinCESettings.UsePngLibrary && ImagingApiFactory != null)
            {
                m_PngDecoderType = PngDecoder.ImagingApi;
                return;
            }
            else
            {
                // WIC is probed only when the Imaging API is skipped or unavailable, and the
                // native DLLs only when WIC is also unavailable.
                if (EvreRex.Common.WIC.WICTools.GetImagingFactory() != null)
                {
                    m_PngDecoderType = PngDecoder.WIC;
                    return;
                }
                else
                {
                    if (IsPngNativeDllPresent)
                    {
                        m_PngDecoderType = PngDecoder.LibPNG;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Written only by DetectPngDecoder, so every instance sees the same decoder.
        /// </summary>
        static PngDecoder m_PngDecoderType;
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // The flag guards against a second cleanup, and base.Dispose still runs on the first
            // call.
            if (!m_bDisposed)
            {
                if (disposing)
                {
                    // Releasing the COM objects also releases the factory shared by all instances;
                    // other instances get a new one the next time they use it.
                    DisposeImagingComObjects();
                    DisposeEncodedBuffer();
                    DisposeDecodedBuffer();
                    DisposeImageInDesigner();
                }

                base.Dispose(disposing);
            }
        }
        #endregion

        #region INotifyPropertyChanged interface implementation
        /// <summary>
        /// List of the event subscribers for objects notification
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// On Property Change
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                // Handlers run synchronously on the calling thread, after the setter has already
                // changed the state.
                PropertyChanged(this, args);
            }
        }
        #endregion

    }
}
