/*
 * Contract for a platform's state: connection, registration flag, address, storage figures, and
 * installed and entitled content lists with their totals.
 */
using System.Collections.Generic;

namespace CommonLibraries.DataTransferObjects
{
    public interface IPlatform
    {
        string Id { get; set; }
        string Name { get; set; }
        bool PlatformIsConnected { get; set; }
        bool CustomerRegistrationFlag { get; set; }
        string IpAddress { get; set; }
        /// <summary>
        /// Storage figures are strings, unlike the double content totals.
        /// </summary>
        string AvailableMemoryStorage { get; set; }
        string MaxMemoryStorage { get; set; }
        List<IContent> InstalledContents { get; set; }
        /// <summary>
        /// Totals are settable values kept apart from the lists; nothing here keeps them in step.
        /// </summary>
        double TotalSizeOfInstalledContents { get; set; }
        List<IContent> EntitledContents { get; set; }
        double TotalSizeOfEntitledContents { get; set; }
    }
}
