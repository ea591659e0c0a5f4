/*
 * Kind of audited operation, which AuditService translates into the repository's own enum.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
  public enum OperationType
  {
    Install,
    Update,
    Remove
  }
}
