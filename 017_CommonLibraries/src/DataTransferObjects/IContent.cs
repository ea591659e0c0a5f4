/*
 * Contract for one content item, such as firmware, an application or a manual, with its device
 * details, size and location.
 */
using CommonLibraries.Types;

namespace CommonLibraries.DataTransferObjects
{
    public interface IContent
    {
        string Id { get; set; }
        string Name { get; set; }
        Content ContentType { get; set; }
        string Manufacturer { get; set; }
        string Model { get; set; }
        string Revision { get; set; }
        string Protocol { get; set; }
        string Details { get; set; }
        double Size { get; set; }
        string Location { get; set; }
        bool IsSelected { get; set; }
        /// <summary>
        /// ContentType also has separate Update members, so this flag can duplicate it.
        /// </summary>
        bool IsAnUpdate { get; set; }
    }
}
