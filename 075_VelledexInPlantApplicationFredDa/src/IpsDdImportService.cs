/*
 * Adapts the IPS device-description import service to the platform interface, copying between the
 * two DeviceInfo models in each direction. Each method makes one forwarded call to the injected
 * service, most with field-by-field copies around it. ImportDd and GetInfoFromFdi turn the service
 * status into a ServiceRequestResult by one rule. Success becomes Completed. A failure carrying an
 * exception whose message ResourceMessageMapper recognizes becomes Error with the mapped message
 * id. Any other failure becomes Failed with the raw status data.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    using Common;
    using Common.Interfaces.Models;
    using Common.Interfaces.Models.DataTransferObjects;
    using Common.Interfaces.Models.States;
    using Velledex.InPlant.Services.IPS.DdImportService;
    using Interfaces;
    using DeviceInfo = Velledex.InPlant.Services.IPS.DdImportService.Models.DeviceInfo;


    public class IpsDdImportService : IPlatformDdImportService
    {
        private readonly IDdImportService _ddImportService;

        public IpsDdImportService(IDdImportService ddImportService)
        {
            _ddImportService = ddImportService;
        }

        public ServiceRequestResult ImportDd(Common.Interfaces.Models.DeviceInfo deviceInfo, string outputDirectory, List<string> serialnumbers = null)
        {
            // DdFiles is copied into a new list, so the two models do not share it; a null DdFiles
            // makes the List constructor throw ArgumentNullException.
            DeviceInfo deviceInfoData = new DeviceInfo
            {
                DdFiles = new List<string>(deviceInfo.DdFiles),
                DdRevision = deviceInfo.DdRevision,
                DeviceName = deviceInfo.DeviceName,
                DeviceRevision = deviceInfo.DeviceRevision,
                DeviceType = deviceInfo.DeviceType,
                DictionaryName = deviceInfo.DictionaryName,
                IsDictionary = deviceInfo.IsDictionary,
                IsHexadecimal = deviceInfo.IsHexadecimal,
                ManufacturerId = deviceInfo.ManufacturerId,
                ManufacturerName = deviceInfo.ManufacturerName,
                Protocol = deviceInfo.Protocol
            };
            // serialnumbers, null by default, is forwarded to the service unchanged.
            var status = _ddImportService.ImportDd(deviceInfoData, outputDirectory, serialnumbers);

            if (status.IsSuccessful)
            {
                return new ServiceRequestResult
                {
                    RequestState = ServiceRequestState.Completed
                };
            }
            else
            {
                // Only exception status data reaches the mapper; any other data, including null,
                // goes straight to the Failed result below.
                if (status.StatusData is System.Exception)
                {
                    var exceptionMessage = (status.StatusData as System.Exception)?.Message;
                    bool found = false;
                    // For example, a message the mapper knows yields Error with its id, while an
                    // unknown message falls through to Failed carrying the exception object
                    // itself.
                    string messageid = ResourceMessageMapper.GetErrorMessage(exceptionMessage, out found);

                    if (found)
                    {
                        return new ServiceRequestResult
                        {
                            RequestState = ServiceRequestState.Error,
                            ResultContainer = messageid
                        };
                    }
                }

                // Covers every failure not mapped above; the caller gets the original StatusData
                // unchanged.
                return new ServiceRequestResult
                {
                    RequestState = ServiceRequestState.Failed,
                    ResultContainer = status.StatusData
                };
            }
        }

        public Common.Interfaces.Models.DeviceInfo GetDeviceInfo(List<string> files)
        {
            var deviceInfoServices = _ddImportService.GetDeviceInfo(files);
            // DdFiles comes from the files argument rather than from the service reply, so the
            // result lists exactly the files the caller passed in.
            Common.Interfaces.Models.DeviceInfo deviceinfoFredAdapter = new Common.Interfaces.Models.DeviceInfo
            {
                DdFiles = new List<string>(files),
                DdRevision = deviceInfoServices.DdRevision,
                DeviceName = deviceInfoServices.DeviceName,
                DeviceRevision = deviceInfoServices.DeviceRevision,
                DeviceType = deviceInfoServices.DeviceType,
                DictionaryName = deviceInfoServices.DictionaryName,
                IsDictionary = deviceInfoServices.IsDictionary,
                IsHexadecimal = deviceInfoServices.IsHexadecimal,
                ManufacturerId = deviceInfoServices.ManufacturerId,
                ManufacturerName = deviceInfoServices.ManufacturerName,
                Protocol = deviceInfoServices.Protocol
            };
            return deviceinfoFredAdapter;
        }

        public Dictionary<string, string> GetManufacturers(string protocol = null)
        {
            // Returns the service's dictionary as is; protocol, null by default, is forwarded
            // unchanged.
            return _ddImportService.GetManufacturerList(protocol);
        }

        public ServiceRequestResult GetInfoFromFdi(string path)
        {
            var reply = _ddImportService.GetInfoFromFdi(path);

            if (reply.IsSuccessful)
            {
                // A successful reply must carry the service DeviceInfo; any other StatusData makes
                // this cast throw InvalidCastException, which is not caught here.
                var retVal = (DeviceInfo) reply.StatusData;

                // Only eight fields are copied, so DictionaryName, IsDictionary and IsHexadecimal
                // keep their default values in the returned model.
                Common.Interfaces.Models.DeviceInfo fredDeviceInfo = new Common.Interfaces.Models.DeviceInfo
                {
                    DdFiles = new List<string>(retVal.DdFiles),
                    DeviceName = retVal.DeviceName,
                    DeviceType = retVal.DeviceType,
                    ManufacturerId = retVal.ManufacturerId,
                    ManufacturerName = retVal.ManufacturerName,
                    DeviceRevision = retVal.DeviceRevision,
                    DdRevision = retVal.DdRevision,
                    Protocol = retVal.Protocol
                };

                return new ServiceRequestResult
                {
                    RequestState = ServiceRequestState.Completed,
                    ResultContainer = fredDeviceInfo
                };
            }
            else
            {
                // Same mapping as in ImportDd: a recognized exception message gives Error with the
                // message id, and anything else gives Failed below.
                if (reply.StatusData is System.Exception)
                {
                    var exceptionMessage = (reply.StatusData as System.Exception)?.Message;
                    bool found = false;
                    string messageid = ResourceMessageMapper.GetErrorMessage(exceptionMessage, out found);

                    if (found)
                    {
                        return new ServiceRequestResult
                        {
                            RequestState = ServiceRequestState.Error,
                            ResultContainer = messageid
                        };
                    }
                }

                return new ServiceRequestResult
                {
                    RequestState = ServiceRequestState.Failed,
                    ResultContainer = reply.StatusData
                };
            }
        }
    }
}
