namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// An interface for accessing an audit repository. 
    /// </summary>
    public interface IAuditRepository
    {
        /// <summary>
        /// Add record to audit repository
        /// </summary>
        /// <param name="auditRecord">Audit repository type is <see cref="AuditRecord"/>.</param>
		void AddRecord(AuditRecord auditRecord);
    }
}
