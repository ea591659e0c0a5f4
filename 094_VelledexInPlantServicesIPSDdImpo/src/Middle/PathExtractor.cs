/*
 * Derives device identifiers from where a definition file sits, reading folders from the outermost
 * inward as protocol, manufacturer, device type and then the revision file. Each segment is
 * checked for hex and length on its own, so a failed check leaves only that property unset while
 * the others can still be filled.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Velledex.InPlant.Services.IPS.DdImportService.Models;

namespace Velledex.InPlant.Services.IPS.DdImportService.Middle
{
    internal static class PathExtractor
    {
        public static DeviceInfo GetDeviceInfo(string path)
        {
            var deviceInfo = new DeviceInfo();
            // The stem must be exactly four hex characters; for 0a03.ext the device revision
            // becomes 0A and the DD revision 03.
            if (path != null && Regex.IsMatch(Path.GetFileNameWithoutExtension(path), @"\A\b[0-9a-fA-F]+\b\Z")
                && Path.GetFileNameWithoutExtension(path).Count() == 4)
            {
                var fileName = Path.GetFileName(path);
                deviceInfo.DeviceRevision = fileName.Substring(0, 2).ToUpper();
                deviceInfo.DdRevision = fileName.Substring(2, 2).ToUpper();
            }

            var devicetype = Path.GetFileName(Path.GetDirectoryName(path));
            if (devicetype != null && devicetype.Length == 4 && Regex.IsMatch(devicetype, @"\A\b[0-9a-fA-F]+\b\Z"))
            {
                deviceInfo.DeviceType = devicetype.ToUpper();
            }

            var manufacturer = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(path)));
            if (Path.GetDirectoryName(Path.GetDirectoryName(path)) != null && manufacturer.Length == 6 && Regex.IsMatch(manufacturer, @"\A\b[0-9a-fA-F]+\b\Z"))
            {
                deviceInfo.ManufacturerId = manufacturer.ToUpper();
            }

            var protocol = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(path))));

            // Only a folder named exactly FF, case-sensitive, selects FF; any other name, or no
            // folder at all, falls back to Hart.
            if (protocol == "FF")
            {
                deviceInfo.Protocol = Protocol.FF;
            }
            else
            {
                deviceInfo.Protocol = Protocol.Hart;
            }



            return deviceInfo;
        }
    }
}
