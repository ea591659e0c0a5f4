namespace Velledex.Dragon
{
    /// <summary>
    /// A list of const strings used in the build automation
    /// </summary>
    /// <remarks>
    /// The strings will be replaced in the build automation. Changing the name or case of any member variable will necessitate a change to the build script.
    /// </remarks>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// Public Key of the assembly
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// Company of the assembly
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// Product of the assembly
        /// </summary>
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

        /// <summary>
        /// Copyright of the assembly
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// Trademark of the assembly
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// Culture of the assembly
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// Assembly Version
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// Assembly File Version for Windows systems
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// Sets the key file used to strongly name the assemblies.
        /// </summary>
        /// <remarks>
        /// The key file if in the default "Velledex.snk"
        /// </remarks>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Assembly Informational Version (for NuGet and other packages that have a different version indicator.)
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
    }
}
