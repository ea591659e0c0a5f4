/*
 * Writes an OS image to the store whose name starts with NAND by sending it to the driver in
 * fixed-size chunks. The constructor finds and opens the store, asks the driver for its chunk size
 * and builds the header that goes with every IOCTL. Callers then call WritePartialImage once per
 * chunk, EndWriteImage once, and Dispose to close the handle. The header's Index counts successful
 * chunks, so each chunk is sent with its sequence number.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Velledex.Dragon.Utility.Log;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
	internal class OsStore : IDisposable
	{
		private const string StoreName = "NAND";
		private readonly IntPtr _store;
		private readonly ILog _log;
		private NandWrtImgInfo _imgInfo;
		/// <summary>
		/// Set once a chunk whose size differs from BufferSize is written. After that every write
		/// is refused, so only the last chunk may be short.
		/// </summary>
		private bool _writeProtect = false;
		public int BufferSize { get; private set; }
		public OsStore(ImageType imageType)
		{
			_log = LogManager.Logger;
			// GetStoreHandle does not throw. A failed lookup yields InvalidHandle, which is still
			// passed to the size query below.
			_store = GetStoreHandle(StoreName);
			BufferSize = GetMinIamgeBufferSize(_store);
			_imgInfo = new NandWrtImgInfo { Index = 0, ImgType = (int)imageType, ImgSizeUnit = BufferSize };
		}

		public bool WritePartialImage(byte[] buffer, int size)
		{
			if (_writeProtect)
			{
				_log.Error("OS update. Unable to write. Previous to write bytes count was not equal to the BufferSize = {0}", BufferSize);
				return false;
			}
			// A short chunk is still written, but it makes the next call fail. With BufferSize
			// 4096 and a 10000-byte image, chunks of 4096, 4096 and 1808 bytes are written, and a
			// fourth call would be refused.
			if (size != BufferSize)
			{
				_log.Warn("OS update. To write bytes count = {0} not equal to the BufferSize = {1}", size, BufferSize);
				_writeProtect = true;
			}
			
			if (!NativeFunctions.DeviceIoControlWriteImage(_store, NativeFunctions.IOCTL_DISK_VENDOR_WRITE_IMAGE, ref _imgInfo, Marshal.SizeOf(_imgInfo), buffer, size, 0, IntPtr.Zero))
			{
				var err = Marshal.GetLastWin32Error();
				_log.Error("OS update. Write image to the driver error: {0}", err);
				return false;
			}

			// Only successful writes advance Index, so after the example above it is 3 when
			// EndWriteImage sends the header.
			_imgInfo.Index++;
			return true;
		}

		public bool EndWriteImage()
		{
			var result = NativeFunctions.DeviceIoControlEndWriteImage(_store, NativeFunctions.IOCTL_DISK_VENDOR_END_WRITE_IMAGE, ref _imgInfo, Marshal.SizeOf(_imgInfo), IntPtr.Zero, 0, 0, IntPtr.Zero);
			if(!result)
			{
				var err = Marshal.GetLastWin32Error();
				_log.Error("OS update. Unable to finilize OS update. Error: {0}", err);
			}
			return result;
		}

		public void Dispose()
		{
			if (_store != NativeFunctions.InvalidHandle)
			{
				_log.Trace("OS update. Closing store");
				NativeFunctions.CloseHandle(_store);
			}
		}

		private IntPtr GetStoreHandle(string storeName)
        {
            var info = new StoreInfo
            {
                Size = Marshal.SizeOf(typeof(StoreInfo))
            };

            // The search handle is closed in the finally block on every path, including the early
            // returns. The variable is then reused for the opened store handle.
            IntPtr hFind = NativeFunctions.InvalidHandle;
            try
            {
                hFind = NativeFunctions.FindFirstStore(ref info);
                if (hFind == NativeFunctions.InvalidHandle)
                {
                    _log.Error("OS update. Unable to find first store.");
                    return hFind;
                }
                // Walks the enumeration until a store name begins with the requested prefix.
                // Running out of stores returns InvalidHandle.
                while (!info.StoreName.StartsWith(storeName))
                {
                    if (!NativeFunctions.FindNextStore(hFind, ref info))
                    {
                        _log.Error("OS update. Unable to find store {0}.", storeName);
                        return NativeFunctions.InvalidHandle;
                    }
                }

            }
            finally
            {
                if (hFind != NativeFunctions.InvalidHandle)
                    NativeFunctions.FindCloseStore(hFind);
            }

            _log.Trace("OS update. Opening store: {0} device: {1}", info.StoreName, info.DeviceName);
            hFind = NativeFunctions.OpenStore(info.DeviceName);
            if (hFind == NativeFunctions.InvalidHandle)
            {
                _log.Error("OS update. Unable to open store {0} with device name: {1}.", info.StoreName, info.DeviceName);
            }

            return hFind;
        }

		private int GetMinIamgeBufferSize(IntPtr store)
		{
			NandWrtImgInfo info = new NandWrtImgInfo();
			// The driver fills the empty header, and only its ImgSizeUnit is used. A failure here
			// throws IOException, which aborts construction.
			var result = NativeFunctions.DeviceIoControlGetImgInfo(store, NativeFunctions.IOCTL_DISK_VENDOR_GET_IMGINFO, IntPtr.Zero, 0, ref info, Marshal.SizeOf(info), 0, IntPtr.Zero);
			if (!result)
			{
				var error = Marshal.GetLastWin32Error();
				_log.Error("OS update. Unable to get buffer size from store {0} driver. Error: {1}", store, error);
				throw new IOException(string.Format("OS update. Unable to get buffer size from store {0} driver. Error: {1}", store, error));
			}

			_log.Trace("OS update. Minimum Buffer Size: {0} Bytes.", info.ImgSizeUnit);
			return info.ImgSizeUnit;
		}
	}
}
