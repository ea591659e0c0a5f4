/*
 * Serializable descriptor for one item: its type, its path, and optionally a new path or a size.
 * Each constructor sets only its own subset of properties, so the rest keep their defaults. A null
 * NewPath or a Size of 0 can therefore mean either unset or actual.
 */
namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    [System.Serializable]
    public class LdtItem
    {
        #region Constructors

        public LdtItem()
        {
            
        }

        public LdtItem(LdtItemType type, string path)
        {
            Type = type;
            Path = path;
        }

        public LdtItem(LdtItemType type, string path, ulong size)
        {
            Type = type;
            Path = path;
            Size = size;
        }

        public LdtItem(LdtItemType type, string path, string newPath)
        {
            Type = type;
            Path = path;
            NewPath = newPath;
        }

        #endregion

        #region Properties

        public LdtItemType Type { get; set; }
        public string Path { get; set; }
        public string NewPath { get; set; }
        public ulong Size { get; set; }

        #endregion
    }
}
