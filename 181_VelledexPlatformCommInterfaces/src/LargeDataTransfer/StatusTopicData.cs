/*
 * Serializable STATUS request payload with no fields; only its presence matters.
 */
namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    [System.Serializable]
    public class StatusTopicData
    {
        #region Constructors

        public StatusTopicData()
        {
        }

        #endregion
    }
}
