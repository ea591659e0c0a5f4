namespace Velledex.InPlant.Services.Platform.PlatformDataTransferService
{
    using System;

    /// <summary>
    /// Transfer action specifier to specify to transfer data from a source to a destination.
    /// </summary>
    public class DataTransferServiceSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataTransferServiceSpecifier"/> class.
        /// </summary>
        public DataTransferServiceSpecifier()
        {
            // Each new specifier gets a fresh identifier, so callers that must track an existing
            // transfer have to set TransferId after construction. The "N" format writes the Guid
            // as 32 hexadecimal digits with no hyphens or braces, for example
            // "0f8fad5bd9cb469fa16570867728950e". Code that compares or parses transfer
            // identifiers must use this form.
            TransferId = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Gets or sets the TransferId.
        /// The identifier of the data transfer operation.
        /// </summary>
        public string TransferId { get; set; }

        /// <summary>
        /// Gets or sets the SourceLocation.
        /// The identifier of the source location for data transfer.
        /// </summary>
        public string SourceLocation { get; set; }

        /// <summary>
        /// Gets or sets the TargetLocation
        /// The identifier of the destination to where the data is to be transferred to.
        /// </summary>
        public string TargetLocation { get; set; }

        /// <summary>
        /// Gets or sets the ContentIdentifier.
        /// The identifier of the portions of source content (example: files, packages) to transfer.
        /// </summary>
        public string ContentIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the Destination.
        /// Destination ID.
        /// </summary>
        public string Destination { get; set; }
    }
}
