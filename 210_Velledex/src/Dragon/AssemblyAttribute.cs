namespace Velledex.Dragon
{
    /// <summary>
    /// Assembly information and signing attributes.
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// Public key of the strong name used to sign the assemblies.
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";
        /// <summary>
        /// Contains company name information.
        /// </summary>
        public const string AssemblyCompany = "Velledex";
        /// <summary>
        /// Contains product name information. This is set to the component market Project Code, 
        /// e.g., 'Dragon_InPlantBusinessLogic_Release_1.10.20177.1'.
        /// </summary>
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
        /// <summary>
        /// Contains date and copyright information.
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";
        /// <summary>
        /// Contains trademark information.
        /// </summary>
        public const string AssemblyTrademark = "Velledex";
        /// <summary>
        /// Defines the culture the component supports. This is set to support all cultures.
        /// </summary>
        public const string AssemblyCulture = "";
        /// <summary>
        /// Major and minor version numbers of the assembly.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";
        /// <summary>
        /// Define the current build file version.
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";
        /// <summary>
        /// File containing the strong name key pair for assemblies. 
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";
        /// <summary>
        /// Build and version information recorded for the component.
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
    }
}
