using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceCommon;
using Constants = Velledex.Dragon.DevicePackageSupport.DdDeviceCommon.Constants;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;

using System;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceData
{
    /// <summary>
    /// Builds directory paths, identifiers and version strings for description items.
    /// </summary>
    public static class DdItemConversion
    {
        #region Public Methods and Operators

        /// <summary>
        /// Returns the full path of a DdItem.
        /// </summary>
        /// <param name="ddItem">The DdItem for which the full path should be returned </param>
        /// <param name="rootPath">The root dir to dd directory in which the DdItem is located.</param>
        /// <returns>The full path of the DdItem.</returns>
        public static string GetFullPath(DdItem ddItem, string rootPath)
        {
            if (ddItem == null)
            {
                throw new ArgumentNullException("ddItem");
            }

            if (ddItem is DdDevice)
            {
                return GetFullPath(ddItem as DdDevice, rootPath);
            }
            if (ddItem is DdDictionary)
            {
                return GetFullPath(ddItem as DdDictionary, rootPath);
            }

            throw new ArgumentException("unsupported ddItem");
        }

        /// <summary>
        /// Returns the full path of a DdDevice.
        /// </summary>
        /// <param name="ddDevice">The ddDevice for which the full path should be returned </param>
        /// <param name="rootPath">The root dir to dd directory in which the DdDevice is located.</param>
        /// <returns>The full path of the DdDevice.</returns>
        public static string GetFullPath(DdDevice ddDevice, string rootPath)
        {
            return Constants.DeviceDirectoryPath(
                rootPath, ddDevice.Protocol, ddDevice.ManufacturerId, ddDevice.DeviceType);
        }

        /// <summary>
        /// Returns the full path of a DdDictionary.
        /// </summary>
        /// <param name="ddDictionary">The ddDictionary for which the full path should be returned </param>
        /// <param name="rootPath">The root dir to dd directory in which the DdDictionary is located.</param>
        /// <returns>The full path of the DdDictionary.</returns>
        public static string GetFullPath(DdDictionary ddDictionary, string rootPath)
        {
            return Constants.ProtocolDictionaryDirectoryPath(rootPath, ddDictionary.Protocol);
        }

        /// <summary>
        /// Returns an unique identifier for a DdItem.
        /// </summary>
        /// <param name="ddItem">The DdItem for which a unique identifier should be returned.</param>
        /// <returns>Unique identifier for the DdItem.</returns>
        public static string GetUid(DdItem ddItem)
        {
            if (ddItem == null)
            {
                throw new ArgumentNullException("ddItem");
            }

            if (ddItem is DdDevice)
            {
                return GetUid(ddItem as DdDevice);
            }
            if (ddItem is DdDictionary)
            {
                return GetUid(ddItem as DdDictionary);
            }

            throw new ArgumentException("unsupported ddItem");
        }

        /// <summary>
        /// Returns an unique device id for a DdItem.
        /// </summary>
        /// <param name="ddItem">The DdItem for which a unique device id should be returned.</param>
        /// <returns>Unique device id for the DdItem.</returns>
        public static string GetDevId(DdItem ddItem)
        {
            if (ddItem == null)
            {
                throw new ArgumentNullException("ddItem");
            }

            if (ddItem is DdDevice)
            {
                return GetDevId(ddItem as DdDevice);
            }
            if (ddItem is DdDictionary)
            {
                return GetDevId(ddItem as DdDictionary);
            }

            throw new ArgumentException("unsupported ddItem");
        }

        /// <summary>
        /// Returns an unique identifier for a DdDevice.
        /// </summary>
        /// <param name="ddDevice">The DdDevice for which a unique identifier should be returned.</param>
        /// <returns>Unique identifier for the DdDevice.</returns>
        public static string GetUid(DdDevice ddDevice)
        {
            if (ddDevice == null)
            {
                throw new ArgumentNullException("ddDevice");
            }

            // Anything other than HART is labelled "FF".
            string result = ddDevice.Protocol == DdProtocol.HART
                                ? string.Format("HART")
                                : string.Format("FF");
            // e.g. HART, manufacturer 0x26, type 0x1a, device revision 3, description revision 5
            // gives "HART_000026_001a_03_05".
            result += string.Format("_{0:x6}_{1:x4}", ddDevice.ManufacturerId, ddDevice.DeviceType);
            result += string.Format("_{0:x2}_{1:x2}", ddDevice.DeviceRevision, ddDevice.DdRevision);

            return result;
        }

        /// <summary>
        /// Returns an unique identifier for a DdDevice.
        /// </summary>
        /// <param name="ddDictionary">The DdDevice for which a unique identifier should be returned.</param>
        /// <returns>Unique identifier for the DdDevice.</returns>
        public static string GetUid(DdDictionary ddDictionary)
        {
            if (ddDictionary == null)
            {
                throw new ArgumentNullException("ddDictionary");
            }

            string result = ddDictionary.Protocol == DdProtocol.HART
                                ? string.Format("HART")
                                : string.Format("FF");
            result += string.Format("_{0}", ddDictionary.DictionaryName);

            return result;
        }

        /// <summary>
        /// Returns an unique identifier for a DdDevice.
        /// </summary>
        /// <param name="ddDevice">The DdDevice for which a unique identifier should be returned.</param>
        /// <returns>Unique identifier for the DdDevice.</returns>
        public static string GetDevId(DdDevice ddDevice)
        {
            if (ddDevice == null)
            {
                throw new ArgumentNullException("ddDevice");
            }

            string result = ddDevice.Protocol == DdProtocol.HART
                                ? string.Format("HART")
                                : string.Format("FF");
            result += string.Format("_{0:x6}_{1:x4}", ddDevice.ManufacturerId, ddDevice.DeviceType);
            // Same as the Uid without the description revision, so all revisions of one device
            // share it, e.g. "HART_000026_001a_03".
            result += string.Format("_{0:x2}", ddDevice.DeviceRevision);

            return result;
        }

        /// <summary>
        /// Returns an unique identifier for a DdDevice.
        /// </summary>
        /// <param name="ddDictionary">The DdDevice for which a unique identifier should be returned.</param>
        /// <returns>Unique identifier for the DdDevice.</returns>
        public static string GetDevId(DdDictionary ddDictionary)
        {
            if (ddDictionary == null)
            {
                throw new ArgumentNullException("ddDictionary");
            }

            string result = ddDictionary.Protocol == DdProtocol.HART
                                ? string.Format("HART")
                                : string.Format("FF");
            result += string.Format("_{0}", ddDictionary.DictionaryName);

            return result;
        }

        /// <summary>
        /// Returns the version of the ddItem.
        /// </summary>
        /// <param name="ddItem">The DdItem for which the version should be returned.</param>
        /// <returns>Version of the ddItem.</returns>
        public static string GetDdItemVersion(DdItem ddItem)
        {
            if (ddItem == null)
            {
                throw new ArgumentNullException("ddItem");
            }

            if (ddItem is DdDevice)
            {
                // The description revision in hex followed by ".00", e.g. 10 gives "0a.00".
                return string.Format("{0:x2}.{1:x2}", ((DdDevice)ddItem).DdRevision, 0);
            }
            if (ddItem is DdDictionary)
            {
               // Dictionaries always report "1.0".
               return string.Format("1.0");
            }

            throw new ArgumentException("unsupported ddItem");
        }

        #endregion
    }
}
