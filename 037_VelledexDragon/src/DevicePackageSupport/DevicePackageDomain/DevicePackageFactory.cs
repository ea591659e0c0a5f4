using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageDomain
{
    /// <summary>
    /// Converts between DD items and device package objects. Only DdDevice and DdDictionary are
    /// supported; other DdItem subtypes raise ArgumentException.
    /// </summary>
    public static class DevicePackageFactory
    {
        /// <summary>
        /// Creates a DevicePackageFileItems which represents all the device files that are in a DD item
        /// specified using the full path
        /// </summary>
        /// <param name="ddItem">The DD item.</param>
        /// <param name="ddItemFilePath">The DD item file path
        /// A DevicePackageFilesItem from the specified DD item.</param>
        /// <returns>A DevicePackageFileItems class that encapsulates a list of DevicePackageFileItem</returns>
        public static DevicePackageFileItems CreateFileItemsFromDdItem(DdItem ddItem, string ddItemFilePath)
        {
            if (ddItem == null)
            {
                throw new ArgumentNullException("ddItem");
            }

            // The cast gives the argument a compile-time type, so the typed overload is chosen
            // rather than this one again.
            if (ddItem is DdDevice)
            {
                return CreateFileItemsFromDdItem((ddItem as DdDevice), ddItemFilePath);
            }
            else if (ddItem is DdDictionary)
            {
                return CreateFileItemsFromDdItem((ddItem as DdDictionary), ddItemFilePath);
            }
            else
            {
                throw new ArgumentException("unsupported ddItem");
            }
        }

        /// <summary>
        /// Creates a DevicePackageFileItems which represents all the device files that are in a DD device item
        /// specified using the full path
        /// </summary>
        /// <param name="ddDevice">The DD device item.</param>
        /// <param name="ddItemFilePath">The DD item file path
        /// A DevicePackageFilesItem from the specified DD item.</param>
        /// <returns>A DevicePackageFileItems class that encapsulates a list of DevicePackageFileItem</returns>
        public static DevicePackageFileItems CreateFileItemsFromDdItem(DdDevice ddDevice, string ddItemFilePath)
        {
            // Each DD file gives one item, and every item shares the same ddItemFilePath. An item
            // with no DD files gives an empty collection. A null ddDevice throws
            // NullReferenceException on DdFiles.
            var ddPackageFileItems = new List<DevicePackageFileItem>();

            foreach (var ddFile in ddDevice.DdFiles)
            {
                ddPackageFileItems.Add(new DevicePackageFileItem(ddFile.Filename, ddItemFilePath));
            }

            return new DevicePackageFileItems(ddPackageFileItems);
        }

        /// <summary>
        /// Creates a DevicePackageFileItems which represents all the device files that are in a DD dictionary item
        /// specified using the full path.
        /// </summary>
        /// <param name="ddDictionary">The DD dictionary file.</param>
        /// <param name="ddItemFilePath">The DD OPK file path</param>
        /// <returns>A DevicePackageFileItems class that encapsulates a list of DevicePackageFileItem</returns>
        public static DevicePackageFileItems CreateFileItemsFromDdItem(DdDictionary ddDictionary, string ddItemFilePath)
        {
            var ddPackageFileItems = new List<DevicePackageFileItem>();

            foreach (var ddFile in ddDictionary.DdFiles)
            {
                ddPackageFileItems.Add(new DevicePackageFileItem(ddFile.Filename, ddItemFilePath));
            }

            return new DevicePackageFileItems(ddPackageFileItems);
        }

        /// <summary>
        /// Creates the Package Manifest
        /// </summary>
        /// <param name="packageName">The Package Name</param>
        /// <param name="packageVersion">DD Item Version.</param>
        /// <param name="creationDateTime">The Package Creation time</param>
        /// <param name="hostMachineName">Name of Package creation host machine.</param>
        /// <param name="ddFileSourceRootPath">DD items file root path.  For example, the first part of DdFiles is excluded</param>
        /// <param name="authorInfo">Package Author Information.</param>
        /// <param name="packageFileItems">The package file items</param>
        /// <param name="deviceInfo">The Device Information for the DD</param>
        /// <returns>DevicePackageManifest.</returns>
        public static DevicePackageManifest CreateManifest(string packageName, 
            string packageVersion,
            string creationDateTime, 
            string hostMachineName, 
            string ddFileSourceRootPath, 
            DevicePackageAuthorInfo authorInfo, 
            DevicePackageFileItems packageFileItems,
            DeviceInfo deviceInfo)
        {
            // The constructor takes packageFileItems before authorInfo, which is the reverse of
            // this method's parameter order.
            var devicePackageManifest = new DevicePackageManifest(packageName,
            packageVersion,
            creationDateTime,
            hostMachineName,
            ddFileSourceRootPath,
            packageFileItems,
            authorInfo,
            deviceInfo);	
            
            return devicePackageManifest;
        }

        public static string CreatePackageVersionFromDdItem(DdItem ddItem)
        {
            return DdDeviceData.DdItemConversion.GetDdItemVersion(ddItem);
        }

        public static string CreatePackageNameFromDdItem(DdItem ddItem)
        {
            return DdDeviceData.DdItemConversion.GetUid(ddItem);
        }

        public static DevicePackage CreateDevicePackageFromDdItem(DdItem ddItem, string sourceRootDdItemFileRepository, DevicePackageCertificate packageCertificate, DevicePackageAuthorInfo devicePackageAuthorInfo)
        {
            // The full path is worked out once and shared by every file item in the package.
            var ddFilePath = DdDeviceData.DdItemConversion.GetFullPath(ddItem, sourceRootDdItemFileRepository);
            var ddPackageFileItems = CreateFileItemsFromDdItem(ddItem, ddFilePath);

            DeviceInfo deviceInfo;
            // The DeviceInfo shape depends on the subtype. A device carries identity, revisions
            // and flags, while a dictionary carries only protocol, dictionary name, manufacturer
            // name and device name.
            var ddDevice = ddItem as DdDevice;
            if (ddDevice != null)
            {
                deviceInfo = new DeviceInfo(ddDevice.Protocol, ddDevice.ManufacturerId, ddDevice.DeviceType, ddDevice.DeviceRevision, ddDevice.DdRevision, 
                    ddDevice.ManufacturerName, ddDevice.DeviceName);
                deviceInfo.IsForwardCompatible = ddDevice.IsForwardCompatible;
                deviceInfo.IsSafetyIssue = ddDevice.IsSafetyIssue;
                deviceInfo.IsSystemFile = ddDevice.IsSystemFile;
                // UniversalRevision is only assigned when it is set, so a null value leaves
                // whatever DeviceInfo holds by default.
                if (ddDevice.UniversalRevision != null)
                    deviceInfo.UniversalRevision = ddDevice.UniversalRevision;
            }
            else
            {
                var ddDictionary = ddItem as DdDictionary;
                if (ddDictionary != null)
                {
                    deviceInfo = new DeviceInfo(ddDictionary.Protocol, ddDictionary.DictionaryName);
                    deviceInfo.ManufacturerName = ddDictionary.ManufacturerName;
                    deviceInfo.DeviceName = ddDictionary.DeviceName;
                }
                else
                {
                    throw (new ArgumentException("The DD item type is not supported", "ddItem"));
                }
            }
            // The creation time is UTC but is formatted by DateTime.ToString(), so the text
            // follows the current culture. The host name comes from a DNS lookup of the local
            // machine, and Dns.GetHostEntry throws SocketException if the lookup fails.
            var devicePackageManifest = CreateManifest(CreatePackageNameFromDdItem(ddItem)
            , CreatePackageVersionFromDdItem(ddItem)
            , DateTime.UtcNow.ToString()
            , Dns.GetHostEntry(Dns.GetHostName()).HostName
            , sourceRootDdItemFileRepository
            , devicePackageAuthorInfo
            , ddPackageFileItems, deviceInfo);
 
            // The same file item collection is handed to both the manifest and the package.
            var devicePackage = new DevicePackage(devicePackageManifest, packageCertificate, ddPackageFileItems);

            return devicePackage;
        }

        /// <summary>
        /// This reverses packaging, using only what the manifest records.
        /// </summary>
        public static DdItem CreateDdItemFromDevicePackageManifest(DevicePackageManifest manifest)
        {
            DdItem ddItem;
            // Only file names are kept, and the source path of each file item is not carried into
            // DdFile.
            var ddFilesList = manifest.DeviceFileItems.Select(dpfi => new DdFile(dpfi.Filename)).ToList();
            var ddFiles = new DdFiles(ddFilesList);

            // For a device, the DD revision and the flags recorded when packaging are not passed
            // back into DdDevice.
            if (!manifest.DeviceInfo.IsDictionary)
            {
                ddItem = new DdDevice(manifest.DeviceInfo.Protocol,
                    manifest.DeviceInfo.ManufacturerId,
                    manifest.DeviceInfo.DeviceId,
                    manifest.DeviceInfo.DeviceRev,
                    ddFiles,
                    manifest.DeviceInfo.ManufacturerName,
                    manifest.DeviceInfo.DeviceName);
            }
            else
            {
                ddItem = new DdDictionary(manifest.DeviceInfo.Protocol,
                    manifest.DeviceInfo.DictionaryName,
                    ddFiles);

            }
            return ddItem;

        }
    }
}
