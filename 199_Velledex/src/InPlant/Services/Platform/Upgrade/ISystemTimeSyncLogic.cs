namespace Velledex.InPlant.Services.Platform.Upgrade
{
   /// <summary>
   /// System Time Sync Logic
   /// </summary>
   public interface ISystemTimeSyncLogic
   {
      /// <summary>
      /// Sync system time with specified host.
      /// </summary>
      /// <param name="syncHost">target host name or IP address</param>
      void SyncSystemTime(string syncHost);
   }
}
