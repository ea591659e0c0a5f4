using System;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects
{
    /// <summary>
    /// A request to copy one content from a source folder to a target folder.
    /// </summary>
    public class TransferRequestSpecifier
    {
        public Guid TransferRequestId { get; set; }
        public string PlatformId { get; set; }
        public string ContentIdentifier { get; set; }
        public string SourcePath { get; set; }
        public string TargetPath { get; set; }
        public object ContentPayload { get; set; }
    }
}
