using System;
using System.Linq;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
  /// <summary>
  /// Allows synchronization of Message storages
  /// </summary>
  public class MessageStorageSynchronizer : IDisposable
  {
    /// <summary>
    /// Destination for the persistent storage
    /// </summary>
    private readonly IBatchMessageStorage _persistentStorageDestination;
    /// <summary>
    /// Source for the Ram Storage
    /// </summary>
    private readonly IMessageStorage _ramStorageSource;
    /// <summary>
    /// Destination for the Ram Storage
    /// </summary>
    private readonly IMessageStorage _ramStorageDestination;
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="persistentStorageSource">Source of the persistent messages</param>
    /// <param name="persistentStorageDestination">Destination of the persistent messages</param>
    /// <param name="ramStorageSource">Source of RAM messages</param>
    /// <param name="ramStorageDestination">Destination of RAM messages</param>
    public MessageStorageSynchronizer(IBatchMessageStorage persistentStorageSource, IBatchMessageStorage persistentStorageDestination, IMessageStorage ramStorageSource, IMessageStorage ramStorageDestination)
    {
      // All four stores are checked before any is stored or read, so a null argument fails here
      // rather than partway through loading messages in the constructor.
      if (persistentStorageSource == null) throw new ArgumentNullException("persistentStorageSource");
      if (persistentStorageDestination == null) throw new ArgumentNullException("persistentStorageDestination");
      if (ramStorageSource == null) throw new ArgumentNullException("ramStorageSource");
      if (ramStorageDestination == null) throw new ArgumentNullException("ramStorageDestination");

      _persistentStorageDestination = persistentStorageDestination;
      _ramStorageSource = ramStorageSource;
      _ramStorageDestination = ramStorageDestination;


      // The whole durable store is read during construction, by the id of every header. ToList
      // forces the read to finish before any insert, so a failing read leaves the RAM store
      // untouched.
      var savedMessages = persistentStorageSource.GetMessages(persistentStorageSource.GetHeaders().Select(h => h.Id)).ToList();
      // Each saved message is passed to the RAM destination with the flag set to true. An empty
      // durable store inserts nothing.
      savedMessages.ForEach(m => _ramStorageDestination.Insert(m, true));
      
    }

    /// <summary>
    /// Synchronizes all existing messages in RAM to the persistent storage at close down time
    /// </summary>
    public void Dispose()
    {
      // Every message in the RAM source is sent in one batch, and only those not already in
      // durable storage are added, so calling Dispose more than once does not add duplicates.
      _persistentStorageDestination.InsertIfNotExist(_ramStorageSource.GetMessages(_ramStorageSource.GetHeaders().Select(h => h.Id)));
    }
  }
}
