using System;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// A platform's support contract, read from the service contract content's details.
    /// </summary>
    public class ServiceContractDetails
    {
        public string AppId { get; set; }
        public string CoverageName { get; set; }
        public string ContractNumber { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Duration { get; set; }
        public string ScsCode { get; set; }
        public string ServiceDescription { get; set; }
        public string ServiceName { get; set; }
        public string SerialNumber { get; set; }
        public string ContentId { get; set; }
        public string ContentName { get; set; }
        public string ContentLocation { get; set; }
    }
}
