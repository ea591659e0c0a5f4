/*
 * Describes a registration record through properties: time and locale context, a system
 * identifier, hardware attributes from ISystemAttribute, the installed content list and a flag.
 */
using System.Collections.Generic;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;

namespace Velledex.InPlant.InformationModel.Platform
{
    public interface IRegistrationInformation
    {
        string TimeStamp { get; set; }

        string TimeZone { get; set; }

        string RegionalSettings { get; set; }

        string SystemId { get; set; }

        ISystemAttribute SystemAttributes { get; set; }

        List<Content> InstalledContents { get; set; }

        bool RegistrationFlag { get; set; }
    }
}
