/*
 * Writes upgrade operations to an audit store. Callers pass this layer's operation kind and
 * result, which are translated into the repository's own enums before a record is built and handed
 * to the injected repository. Both translation helpers are static and throw for any value they do
 * not map, so no record is built from an unmapped value. The logger is fetched before the
 * repository check, so a missing repository can be logged before the constructor throws.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
  using System;
  using Log = Velledex.Dragon.Utility.Log;
  using Repository = Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

  public class AuditService : IAuditService
  {
    private readonly Log.ILog _log;
    private readonly Repository.IAuditRepository _auditRepository;

    /// <summary>
    /// Maps each result one to one onto the repository enum. An integer cast to OperationResult
    /// outside its two members falls to default and throws NotSupportedException.
    /// </summary>
    private static Repository.OperationResult SelectOperationResult(OperationResult operationResult)
    {
      Repository.OperationResult repositoryOperationResult;
      switch (operationResult)
      {
        case OperationResult.Success:
          repositoryOperationResult = Repository.OperationResult.Success;
          break;
        case OperationResult.Fail:
          repositoryOperationResult = Repository.OperationResult.Fail;
          break;
        default:
          throw new NotSupportedException("The value is not supported");
      }
      return repositoryOperationResult;
    }

    /// <summary>
    /// Works like SelectOperationResult for the three operation kinds. For example,
    /// (OperationType)5 throws rather than passing through.
    /// </summary>
    private static Repository.OperationType SelectOperationType(OperationType operationType)
    {
      Repository.OperationType repositoryOperationType;
      switch (operationType)
      {
        case OperationType.Install:
          repositoryOperationType = Repository.OperationType.Install;
          break;
        case OperationType.Update:
          repositoryOperationType = Repository.OperationType.Update;
          break;
        case OperationType.Remove:
          repositoryOperationType = Repository.OperationType.Remove;
          break;
        default:
          throw new NotSupportedException("The value is not supported");
      }
      return repositoryOperationType;
    }

    public AuditService(Repository.IAuditRepository auditRepository)
    {
      _log = Log.LogManager.Logger;

      if (auditRepository == null)
      {
        _log.Error("The audit repository is null");
        throw new ArgumentNullException("auditRepository");
      }
      _auditRepository = auditRepository;
    }

    public void AddRecord(DateTime timeStamp, string contentId, OperationType operationType, OperationResult operationResult, string details)
    {
      _log.Trace("Adding a record");
      // Both conversions run while the record's arguments are evaluated, before the repository
      // call, so an unsupported value throws and nothing is stored.
      var auditRecord = new Repository.AuditRecord(timeStamp, contentId, SelectOperationType(operationType), SelectOperationResult(operationResult), details);
      _auditRepository.AddRecord(auditRecord);
      _log.Trace("The record has been added");
    }
  }
}
