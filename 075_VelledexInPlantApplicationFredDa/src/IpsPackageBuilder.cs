/*
 * Bridges the application's package-building interface to the service-layer package builder. It
 * copies the fields of a PDF description into the service's own PdfInfo type and reports the
 * outcome as a ServiceRequestResult instead of throwing.
 */
using System;

using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common.DataTransferObjects.Types;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class IpsPackageBuilder : IPackageBuilder
    {
        private Services.IPS.PackageBuilder.PackageBuilder _packageBuilder;

        public IpsPackageBuilder()
        {
            _packageBuilder = new Services.IPS.PackageBuilder.PackageBuilder();
        }

        public ServiceRequestResult CreatePackage(ContentType type, object item)
        {
            try
            {
                // Only a PdfInfo is accepted: another type throws an invalid cast and null fails
                // at the first field read, and both end in the catch below.
                PdfInfo info = (PdfInfo) item;

                Services.IPS.PackageBuilder.PdfInfo pdfInfo = new Services.IPS.PackageBuilder.PdfInfo();
                pdfInfo.Id = info.Id;
                pdfInfo.Name = info.Name;
                pdfInfo.Version = info.Version;
                pdfInfo.Description = info.Description;
                pdfInfo.Location = info.Location;
                pdfInfo.OutputPath = info.OutputPath;

                _packageBuilder.CreatePackage(type, pdfInfo);
                return new ServiceRequestResult() { RequestState = ServiceRequestState.Success };
            }
            catch (Exception exception)
            {
                // Any failure, including one raised inside the service builder, is returned as
                // Error with the exception message in ResultContainer.
                return new ServiceRequestResult() { RequestState = ServiceRequestState.Error, ResultContainer = exception.Message };
            }
        }
    }
}
