using System;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// An interface for accessing an audit service. 
    /// </summary>
	public interface IAuditService
	{
        /// <summary>
        /// Add record to audit repository
        /// </summary>
        /// <param name="timeStamp">Time stamp encoded in DateTime format.</param>
		/// <param name="contentId">GUID as string.</param>
		/// <param name="operationType">Deploy operation <see cref="OperationType"/></param>
        /// <param name="operationResult">Operation result type is <see cref="OperationResult"/></param>
		/// <param name="details">String containing operation details</param>
        void AddRecord(DateTime timeStamp, string contentId, OperationType operationType, OperationResult operationResult, string details);
    }
}
