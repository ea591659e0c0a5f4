/*
 * Outcome of an audited operation, which AuditService maps onto the repository's result.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
  public enum OperationResult
  {
    Success,
    Fail
  }
}
