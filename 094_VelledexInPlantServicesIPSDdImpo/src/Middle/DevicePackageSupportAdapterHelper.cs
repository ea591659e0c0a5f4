/*
 * Turns the import model into device package library objects. CreateFileItemsFromDdItem picks a
 * dictionary or device item by IsDictionary, wraps each file name as a DdFile and maps the
 * protocol. CallCreateDevicePackage then builds the package from that item. AutoMapper is
 * configured in the static constructor, so its maps exist before any method here runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AutoMapper;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DevicePackageDomain;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;
using Velledex.InPlant.Services.IPS.DdImportService.Models;
using DeviceInfo = Velledex.InPlant.Services.IPS.DdImportService.Models.DeviceInfo;

namespace Velledex.InPlant.Services.IPS.DdImportService.Middle
{
    internal class DevicePackageSupportAdapterHelper
    {
        /// <summary>
        /// Runs once, before the first use of any static member, so Mapper.Map in
        /// CallCreateDevicePackage finds its configuration.
        /// </summary>
        static DevicePackageSupportAdapterHelper()
        {
            AutoMapperBootstrapper.Bootstrap();
        }

        public static DdItem CreateFileItemsFromDdItem(DeviceInfo modelddItem, List<string> ddFilesList)
        {
            // Null input throws at once, and the exception names ddItem.
            if (modelddItem == null)
            {
                throw new ArgumentNullException("ddItem");
            }

            if (modelddItem.IsDictionary)
            {
                return CreateFileFromDdDictionary(modelddItem, ddFilesList);
            }

            return CreateFileFromDdDevice(modelddItem, ddFilesList);
        }

        /// <summary>
        /// Builds a device item. Protocol starting with H maps to HART and anything else to
        /// Foundation Fieldbus, and each id is a hex string parsed to a number, so "1A" gives 26. A
        /// 0x prefix, non-hex text or null makes int.Parse throw, which is why the caller passes
        /// the raw values.
        /// </summary>
        public static DdDevice CreateFileFromDdDevice(DeviceInfo modelddItem, List<string> ddFilesList)
        {
            // Changes the caller's model, so its DdFiles now holds exactly this list.
            modelddItem.DdFiles = ddFilesList;
            var ddFilesListItems = new List<DdFile>();

            foreach (var ddFile in ddFilesList)
            {
                ddFilesListItems.Add(new DdFile(ddFile));
            }

            var ddFilesListItem = new DdFiles(ddFilesListItems);
            var protocol = modelddItem.Protocol.StartsWith("H") ? DdProtocol.HART : DdProtocol.FoundationFieldbus;

            return new DdDevice(
                    protocol,
                    (ulong)int.Parse(modelddItem.ManufacturerId, NumberStyles.HexNumber),
                    (ulong)int.Parse(modelddItem.DeviceType, NumberStyles.HexNumber),
                    (ulong)int.Parse(modelddItem.DeviceRevision, NumberStyles.HexNumber),
                    ddFilesListItem,
                    modelddItem.ManufacturerName,
                    modelddItem.DeviceName)
            {
                DdRevision = (ulong)int.Parse(modelddItem.DdRevision, NumberStyles.HexNumber)
            };
        }

        /// <summary>
        /// A dictionary item needs only protocol, name and files; manufacturer and device name are
        /// set afterwards and may be null.
        /// </summary>
        public static DdDictionary CreateFileFromDdDictionary(DeviceInfo modelddItem, List<string> ddFilesList)
        {
            modelddItem.DdFiles = ddFilesList;
            var ddFilesListItems = new List<DdFile>();

            foreach (var ddFile in ddFilesList)
            {
                ddFilesListItems.Add(new DdFile(ddFile));
            }

            var ddFilesListItem = new DdFiles(ddFilesListItems);
            var protocol = modelddItem.Protocol.StartsWith("H") ? DdProtocol.HART : DdProtocol.FoundationFieldbus;

            return new DdDictionary(
                protocol,
                modelddItem.DictionaryName,
                ddFilesListItem)
            {
                ManufacturerName = modelddItem.ManufacturerName,
                DeviceName = modelddItem.DeviceName
            };
        }

        /// <summary>
        /// Runs the certificate and author info through AutoMapper, then hands them with the item
        /// and the source folder to the package factory, which builds the package.
        /// </summary>
        public static DevicePackage CallCreateDevicePackage(
            DdItem ddItem,
            string sourceRootDdItemFileRepository,
            DevicePackageCertificate modelpackageCertificate,
            DevicePackageAuthorInfo modeldevicePackageAuthorInfo)
        {
            //This is here because device packages can be used accross different device package versions.
            DevicePackageCertificate packageCertificate = Mapper.Map<DevicePackageCertificate, DevicePackageCertificate>(modelpackageCertificate);
            DevicePackageAuthorInfo devicePackageAuthorInfo = Mapper.Map<DevicePackageAuthorInfo, DevicePackageAuthorInfo>(modeldevicePackageAuthorInfo);

            return DevicePackageFactory.CreateDevicePackageFromDdItem(
                ddItem,
                sourceRootDdItemFileRepository,
                packageCertificate,
                devicePackageAuthorInfo);
        }
    }
}
