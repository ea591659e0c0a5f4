using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Common.DataTransferObjects;
using Content = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces
{
    /// <summary>
    /// One content item (application, firmware, device description, licence ...) as the screens and
    /// the data access services see it.
    /// </summary>
    public interface IContent
    {
        string Id { get; set; }
        string PartNumber { get; set; }
        string Name { get; set; }
        Content ContentType { get; set; }
        string Manufacturer { get; set; }
        string Model { get; set; }
        string Version { get; set; }
        CommunicationProtocol Protocol { get; set; }
        string Details { get; set; }
        double Size { get; set; }
        string HumanReadableFileSize { get; set; }
        string Location { get; set; }
        bool IsSelected { get; set; }
        bool IsCertified { get; set; }
        bool IsAnUpdate { get; set; }
        bool DeleteAfterOperation { get; set; }
        string TargetPlatform { get; set; }
        string LastUpdateDate { get; set; }
        string InstalledDate { get; set; }
        string ExpirationDate { get; set; }
        DateTime CreationDate { get; set; }
        object SourceObject { get; set; }
        InstallType InstallType { get; set; }
        ContentStatus ContentStatus { get; set; }
        IDdDetails DdDetails { get; set; }
        bool IsCriticalUpdate { get; set; }
    }
}
