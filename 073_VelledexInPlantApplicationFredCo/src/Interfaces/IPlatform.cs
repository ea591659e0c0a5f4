using System.Collections.Generic;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces
{
    /// <summary>
    /// A platform (TREX handheld or PC) with its connection, enrollment and activation states and
    /// its installed and entitled contents.
    /// </summary>
    public interface IPlatform
    {
        string Id { get; set; }
        string Name { get; set; }
        string Model { get; set; }
        string Processor { get; set; }
        string DiskDrive { get; set; }
        string OsBuild { get; set; }
        string OsName { get; set; }
        List<PlatformConnectionType> AvailableConnectionTypes { get; set; }
        PlatformConnectionState ConnectionState { get; set; }
        PlatformFleetEnrollmentState EnrollmentState { get; set; }
        PlatformActivationState ActivationState { get; set; }
        string IpAddress { get; set; }
        string AvailableMemoryStorage { get; set; }
        string MaxMemoryStorage { get; set; }
        List<IContent> InstalledContents { get; set; }
        double TotalSizeOfInstalledContents { get; set; }
        List<IContent> EntitledContents { get; set; }
        double TotalSizeOfEntitledContents { get; set; }
        List<ISwappable> Swappables { get; set; }
        List<ChangeLog> History { get; set; }
        ServiceContractDetails ServiceContractDetails { get; set; }
        int DisconnectionCount { get; set; }
    }
}
