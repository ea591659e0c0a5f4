using System;

namespace Velledex.InPlant.InformationModel.Platform
{
    /// <summary>
    /// Contract coverage record for one machine, matched to it by SerialNumber. Unlike the platform
    /// types it carries no Serializable attribute. StartDate and EndDate default to
    /// DateTime.MinValue when unset, so a zero Duration or MinValue date means no coverage data was
    /// filled in.
    /// </summary>
    public class ServiceContractInformation
    {

        /// <summary>
        ///     Gets or sets warranty coverage part number
        /// </summary>
        public string ContractNumber { get; set; }

        /// <summary>
        ///     Gets or sets warranty coverage part number description
        /// </summary>
        public string CoverageName { get; set; }

        /// <summary>
        ///     Gets or sets Coverage eentitlement in years
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        ///     Gets or sets Coverage entitlement end date
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        ///     Gets or sets warranty service SCS code
        /// </summary>
        public string ScsCode { get; set; }

        /// <summary>
        ///     Gets or sets Machine service tag
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        ///     Gets or sets Type of warranty service SCS code
        /// </summary>
        public string ServiceDescription { get; set; }

        /// <summary>
        ///     Gets or sets warranty coverage part number description
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        ///     Gets or sets Coverage entitlement start date
        /// </summary>
        public DateTime StartDate { get; set; }
    }
}
