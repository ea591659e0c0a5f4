/*
 * Connects the import service to the device package library. CreateDdPackage writes the DD files
 * and a device package under a Devices subfolder of the given root, and OpenDdPackage reads a
 * device package back by name.
 */
using System.Collections.Generic;
using System.IO;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageDomain;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;
using Velledex.InPlant.Services.IPS.DdImportService.Models;
using DeviceInfo = Velledex.InPlant.Services.IPS.DdImportService.Models.DeviceInfo;

namespace Velledex.InPlant.Services.IPS.DdImportService.Middle
{
    internal class DevicePackageSupportAdapter
    {
        public static bool CreateDdPackage(
            string path,
            List<string> ddFiles,
            string ddFilePath,
            DevicePackageCertificate certificate,
            DevicePackageAuthorInfo authorInfo,
            DeviceInfo modelDdItem)
        {
            // Both writers share this Devices folder, the same folder the CMS content Location
            // points into.
            path = path + Path.DirectorySeparatorChar + "Devices" + Path.DirectorySeparatorChar;
            var deviceWriter = new DevicePackageFileSystemWriter(path, new MockLogger());
            var ddWriter = new DdFileSystemWriter(path, new MockLogger());
            DdItem ddItemFiles = DevicePackageSupportAdapterHelper.CreateFileItemsFromDdItem(modelDdItem, ddFiles);
            // A null item stops the method before anything is written and reports false.
            if (ddItemFiles == null)
                return false;

            // DD files are written from ddFilePath first; the device package is then built from
            // the same item and stored.
            ddWriter.Update(ddItemFiles, ddFilePath);
            deviceWriter.Put(
                DevicePackageSupportAdapterHelper.CallCreateDevicePackage(
                ddItemFiles, path, certificate, authorInfo));
            return true;
        }

        public static DevicePackage OpenDdPackage(string packageName, string packageFilePath, string contentId)
        {
            var reader = new DevicePackageFileSystemReader();
            // The package is looked up inside packageFilePath by its name without extension.
            return reader.Get(Path.GetFileNameWithoutExtension(packageName), packageFilePath);
        }

    }
}
