using Velledex.InPlant.Services.IPS.LogModel;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    using System;
    using Velledex.Dragon.Utility.Log;

    /// <summary>
    /// Represents the service of audit
    /// </summary>
    public class AuditService : IAuditService
    {
        #region Fields

        private readonly ILog _log;

        private readonly IAuditRepository _auditRepository;

        #endregion

        #region Private methods

        /// <summary>
        /// This method converts the operation result
        /// </summary>
        /// <param name="operationResult">The result of the operation</param>
        /// <returns>The result of the operation of the repository layer</returns>
        private static OperationResult SelectOperationResult(Common.OperationResult operationResult)
        {
            // Only Success and Fail are mapped; any other value of the common enum throws
            // NotSupportedException, so adding a result there needs a case here too.
            switch (operationResult)
            {
                case Common.OperationResult.Success:
                    return OperationResult.Success;

                case Common.OperationResult.Fail:
                    return OperationResult.Fail;

                default:
                    throw new NotSupportedException("The value is not supported");
            }
        }

        /// <summary>
        /// This method converts the operation type
        /// </summary>
        /// <param name="operationType">The type of the operation</param>
        /// <returns>The type of the operation of the repository layer</returns>
        private static OperationType SelectOperationType(Common.OperationType operationType)
        {
            // Install, Update and Remove are the only mapped types; any other value throws
            // NotSupportedException before anything reaches the repository.
            switch (operationType)
            {
                case Common.OperationType.Install:
                    return OperationType.Install;

                case Common.OperationType.Update:
                    return OperationType.Update;

                case Common.OperationType.Remove:
                    return OperationType.Remove;

                default:
                    throw new NotSupportedException("The value is not supported");
            }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="auditRepository">The audit repository</param>
        public AuditService(IAuditRepository auditRepository)
        {
            // The logger is taken first so that the null-argument failure below can still be
            // logged before the exception is thrown.
            _log = LogManager.Logger;

            if (auditRepository == null)
            {
                _log.Error("The audit repository is null");
                throw new ArgumentNullException("auditRepository");
            }

            _auditRepository = auditRepository;
        }

        /// <summary>
        /// Adds a record to the audit repository
        /// </summary>
        /// <param name="timeStamp">The time stamp of the operation</param>
        /// <param name="contentId">ID of the content</param>
        /// <param name="operationType">The type of the operation</param>
        /// <param name="operationResult">The result of the operation</param>
        /// <param name="details">The details of the operation</param>
        public void AddRecord(DateTime timeStamp, string contentId, Common.OperationType operationType, Common.OperationResult operationResult, string details)
        {
            // The timestamp is taken from the caller as given; this method never reads the clock
            // itself.
            _log.Trace("Adding a record");

            // Both conversions run before the record is built, so an unsupported type or result
            // throws and nothing is written to the repository.
            var record = new AuditRecord(timeStamp, contentId, SelectOperationType(operationType), SelectOperationResult(operationResult), details);

            _auditRepository.AddRecord(record);

            _log.Trace("The record has been added");
        }
    }
}
