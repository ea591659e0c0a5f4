/*
 * Declares adding, removing and reading back all stored topic records.
 */
namespace Velledex.PlatformComm.Enrollment.Local.Storage
{
    public interface ITopicsStorage
    {
        void Add(TopicRecord record);
        void Remove(TopicRecord record);
        TopicRecord[] Read();
    }
}
