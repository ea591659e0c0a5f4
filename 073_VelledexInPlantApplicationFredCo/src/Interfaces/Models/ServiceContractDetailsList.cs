namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// A cached service contract and whether its package has been made.
    /// </summary>
    public class ServiceContractDetailsList
    {
        public ServiceContractDetails ServiceContract { get; set; }
        public bool IsPackageCreated { get; set; }
        public bool IsInstalled { get; set; }
    }
}
