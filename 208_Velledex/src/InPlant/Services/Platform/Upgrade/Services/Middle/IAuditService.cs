/*
 * Contract for writing one audit entry about an install, update or removal.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
  using System;

  public interface IAuditService
  {
    void AddRecord(DateTime timeStamp, string contentId, OperationType operationType, OperationResult operationResult, string details);
  }
}
