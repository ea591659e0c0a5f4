using System.Reflection;

namespace Velledex.Dragon
{
    /// <summary>
    /// This AssemblyAttribute attribute was generated for 
    /// AssemblyAttribute with Product Version The"Dragon_InPlantBusinessLogic_Release_1.10.20177.1"
    /// </summary>
    public static partial class AssemblyAttribute
    {
        /// <summary>
        /// The Informational Version for this.
        /// </summary>
        public const string AssemblyInformationalVersion="Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
	}
}
