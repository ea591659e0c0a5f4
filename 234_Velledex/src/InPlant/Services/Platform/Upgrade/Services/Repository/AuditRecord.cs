/*
 * Holds one audit entry recording when an operation ran on a piece of content, what kind it was,
 * how it ended and optional details, and renders it as one text line. Properties have private
 * setters, so the constructors fix every value.
 */
using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    [System.Serializable]
    public class AuditRecord
    {
        //ctors
        public AuditRecord
        (
            DateTime timeStamp,
            string contentId,
            OperationType operationType,
            OperationResult operationResult,
            string details)
        {
            TimeStamp = timeStamp;
            ContentName = contentId;
            OperationType = operationType;
            OperationResult = operationResult;
            // Null details become an empty string, so ToString never shows a missing value.
            Details = details ?? string.Empty;
        }

        /// <summary>
        /// The four-argument form passes null details, which end up as an empty string.
        /// </summary>
        public AuditRecord
        (
            DateTime timeStamp,
            string contentId,
            OperationType operationType,
            OperationResult operationResult)
            :
                this(timeStamp, contentId, operationType, operationResult, null)
        {}

        public DateTime TimeStamp { get; private set; }
        public string ContentName { get; private set; }
        public OperationType OperationType { get; private set; }
        public OperationResult OperationResult { get; private set; }
        public string Details { get; private set; }

        // basic reporter
        public override string ToString()
        {
            return string.Format("{0}: {1} {2} {3} - {4}", TimeStamp, ContentName, OperationType, OperationResult, Details);
        }

    }
}
