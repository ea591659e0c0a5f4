/*
 * Serializable list of items with the working directory they belong to. The parameterless
 * constructor gives an empty array and an empty string, so neither property starts as null. The
 * two-argument constructor stores whatever it gets, null included.
 */
namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    [System.Serializable]  
    public class LdtItemsData
    {
        #region Constructors

        public LdtItemsData()
        {
            Items = new LdtItem[0];
            WorkingDirectory = string.Empty;
        }

        public LdtItemsData(string workingDirectory, LdtItem[] items)
        {
            Items = items;
            WorkingDirectory = workingDirectory;
        }

        #endregion

        #region Properties

        public string WorkingDirectory { get; set; }
        public LdtItem[] Items { get; set; }

        #endregion
    }
}
