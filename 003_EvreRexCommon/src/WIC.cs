using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvreRex.Common
{
    /// <summary>
    /// Decodes PNG data with the Windows Imaging Component into 32-bit BGRA pixels, the layout
    /// PNGNative.dll's WIC drawing functions take.
    /// </summary>
    internal static class WIC
    {
        private static readonly Guid GUID_WICPixelFormat32bppBGRA = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, 0x0f);
        private const int WICDecodeMetadataCacheOnDemand = 0;
        private const int WICBitmapDitherTypeNone = 0;
        private const int WICBitmapPaletteTypeCustom = 0;
        private const int Channels = 4;

        internal static class WICTools
        {
            private static IWICImagingFactory m_Factory;

            /// <summary>
            /// The imaging factory, created once; null where the component is not installed.
            /// </summary>
            internal static IWICImagingFactory GetImagingFactory()
            {
                if (m_Factory == null)
                {
                    try
                    {
                        m_Factory = (IWICImagingFactory)Activator.CreateInstance(Type.GetTypeFromCLSID(
                            new Guid(0xcacaf262, 0x9370, 0x4615, 0xa1, 0x3b, 0x9f, 0x55, 0x39, 0xda, 0x4c, 0xa)));
                    }
                    catch (Exception)
                    {
                    }
                }
                return m_Factory;
            }
        }

        /// <summary>
        /// Reads the size of the first frame; channels is always 4, as DecodeImage writes BGRA.
        /// </summary>
        internal static bool GetImageInfo(IntPtr encodedBuffer, int length, out int channels, out Size size)
        {
            channels = 0;
            size = Size.Empty;
            IWICBitmapFrameDecode frame = GetFrame(encodedBuffer, length);
            if (frame == null)
                return false;
            uint width, height;
            if (frame.GetSize(out width, out height) != 0)
                return false;
            size = new Size((int)width, (int)height);
            channels = Channels;
            return true;
        }

        /// <summary>
        /// Writes the first frame as rows of width * 4 bytes with no padding into decodedBuffer.
        /// </summary>
        internal static bool DecodeImage(IntPtr encodedBuffer, int length, IntPtr decodedBuffer, int decodedLength)
        {
            IWICBitmapFrameDecode frame = GetFrame(encodedBuffer, length);
            if (frame == null)
                return false;
            uint width, height;
            IWICFormatConverter converter;
            if (frame.GetSize(out width, out height) != 0 ||
                WICTools.GetImagingFactory().CreateFormatConverter(out converter) != 0)
                return false;
            Guid format = GUID_WICPixelFormat32bppBGRA;
            if (converter.Initialize(frame, ref format, WICBitmapDitherTypeNone, IntPtr.Zero, 0, WICBitmapPaletteTypeCustom) != 0)
                return false;
            return converter.CopyPixels(IntPtr.Zero, width * Channels, (uint)decodedLength, decodedBuffer) == 0;
        }

        private static IWICBitmapFrameDecode GetFrame(IntPtr encodedBuffer, int length)
        {
            IWICImagingFactory factory = WICTools.GetImagingFactory();
            IWICStream stream;
            IWICBitmapDecoder decoder;
            IWICBitmapFrameDecode frame;
            if (factory == null || factory.CreateStream(out stream) != 0 ||
                stream.InitializeFromMemory(encodedBuffer, (uint)length) != 0 ||
                factory.CreateDecoderFromStream(stream, IntPtr.Zero, WICDecodeMetadataCacheOnDemand, out decoder) != 0 ||
                decoder.GetFrame(0, out frame) != 0)
                return null;
            return frame;
        }

        /// <summary>
        /// The interfaces list their methods in vtable order; the parameterless entries only hold a
        /// slot and must not be removed or reordered.
        /// </summary>
        [ComImport, Guid("ec5ec8a9-c395-4314-9c77-54d7a935ff70"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IWICImagingFactory
        {
            [PreserveSig] int CreateDecoderFromFilename();
            [PreserveSig] int CreateDecoderFromStream(IWICStream stream, IntPtr vendor, int options, out IWICBitmapDecoder decoder);
            [PreserveSig] int CreateDecoderFromFileHandle();
            [PreserveSig] int CreateComponentInfo();
            [PreserveSig] int CreateDecoder();
            [PreserveSig] int CreateEncoder();
            [PreserveSig] int CreatePalette();
            [PreserveSig] int CreateFormatConverter(out IWICFormatConverter converter);
            [PreserveSig] int CreateBitmapScaler();
            [PreserveSig] int CreateBitmapClipper();
            [PreserveSig] int CreateBitmapFlipRotator();
            [PreserveSig] int CreateStream(out IWICStream stream);
        }

        [ComImport, Guid("135ff860-22b7-4ddf-b0f6-218f4f299a43"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IWICStream
        {
            [PreserveSig] int Read();
            [PreserveSig] int Write();
            [PreserveSig] int Seek();
            [PreserveSig] int SetSize();
            [PreserveSig] int CopyTo();
            [PreserveSig] int Commit();
            [PreserveSig] int Revert();
            [PreserveSig] int LockRegion();
            [PreserveSig] int UnlockRegion();
            [PreserveSig] int Stat();
            [PreserveSig] int Clone();
            [PreserveSig] int InitializeFromIStream();
            [PreserveSig] int InitializeFromFilename();
            [PreserveSig] int InitializeFromMemory(IntPtr buffer, uint size);
        }

        [ComImport, Guid("9edde9e7-8dee-47ea-99df-e6faf2ed44bf"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IWICBitmapDecoder
        {
            [PreserveSig] int QueryCapability();
            [PreserveSig] int Initialize();
            [PreserveSig] int GetContainerFormat();
            [PreserveSig] int GetDecoderInfo();
            [PreserveSig] int CopyPalette();
            [PreserveSig] int GetMetadataQueryReader();
            [PreserveSig] int GetPreview();
            [PreserveSig] int GetColorContexts();
            [PreserveSig] int GetThumbnail();
            [PreserveSig] int GetFrameCount();
            [PreserveSig] int GetFrame(uint index, out IWICBitmapFrameDecode frame);
        }

        [ComImport, Guid("3b16811b-6a43-4ec9-a813-3d930c13b940"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IWICBitmapFrameDecode
        {
            [PreserveSig] int GetSize(out uint width, out uint height);
        }

        [ComImport, Guid("00000301-a8f2-4877-ba0a-fd2b6645fb94"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IWICFormatConverter
        {
            [PreserveSig] int GetSize(out uint width, out uint height);
            [PreserveSig] int GetPixelFormat();
            [PreserveSig] int GetResolution();
            [PreserveSig] int CopyPalette();
            [PreserveSig] int CopyPixels(IntPtr rect, uint stride, uint bufferSize, IntPtr buffer);
            [PreserveSig] int Initialize(IWICBitmapFrameDecode source, ref Guid format, int dither, IntPtr palette, double alphaThreshold, int paletteType);
        }
    }
}
