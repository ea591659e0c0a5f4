/*
 * Defines a storage contract for audit entries and the record it stores. Each record captures when
 * content was installed, updated or removed, whether that succeeded, and optional details. Callers
 * build an AuditRecord and pass it to AddRecord, whose storage depends on the implementer.
 */
using System;
using Velledex.Dragon;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
  public interface IAuditRepository
  {
    void AddRecord(AuditRecord auditRecord);
  }

  #region AuditRecord model

  public enum OperationType
  {
    Install,
    Update,
    Remove
  }

  public enum OperationResult
  {
    Success,
    Fail
  }

  /// <summary>
  /// Private setters make the record read-only to outside code once constructed.
  /// </summary>
  [Serializable]
  public class AuditRecord
  {
    /// <summary>
    /// The contentId argument is stored as ContentName. Null details become an empty string, so
    /// Details is never null.
    /// </summary>
    public AuditRecord(DateTime timeStamp, string contentId, OperationType operationType, OperationResult operationResult, string details)
    {
      TimeStamp = timeStamp;
      ContentName = contentId;
      OperationType = operationType;
      OperationResult = operationResult;
      Details = details ?? string.Empty;
    }

    /// <summary>
    /// Passes null details, which the main constructor turns into an empty string.
    /// </summary>
    public AuditRecord(DateTime timeStamp, string contentId, OperationType operationType, OperationResult operationResult)
      : this(timeStamp, contentId, operationType, operationResult, null)
    {
    }

    public DateTime TimeStamp { get; private set; }

    public string ContentName { get; private set; }

    public OperationType OperationType { get; private set; }

    public OperationResult OperationResult { get; private set; }

    public string Details { get; private set; }

    public override string ToString()
    {
      // With empty Details the output ends in a trailing " - ", e.g. "stamp: pkg Install Success -
      // ". TimeStamp uses current-culture formatting.
      return string.Format("{0}: {1} {2} {3} - {4}", TimeStamp, ContentName, OperationType, OperationResult, Details);
    }
  }

  #endregion
}
