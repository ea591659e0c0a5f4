using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces
{
    /// <summary>
    /// Imports device descriptions into device packages.
    /// </summary>
    public interface IPlatformDdImportService
    {
        ServiceRequestResult ImportDd(DeviceInfo deviceInfo, string outputDirectory, List<string> serialnumbers = null);
        DeviceInfo GetDeviceInfo(List<string> files);
        Dictionary<string, string> GetManufacturers(string protocol = null);
        ServiceRequestResult GetInfoFromFdi(string path);
    }
}
