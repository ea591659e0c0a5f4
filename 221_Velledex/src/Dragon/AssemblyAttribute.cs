namespace Velledex.Dragon
{
    /// <summary>
    /// Holds the constants for the assembly-level attributes. Because they are const, they are
    /// compiled into the assemblies that reference them.
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// Specifies a string containing the full public key of a strong name.
        /// Dragon_InPlantBusinessLogic_Release_1.10.20177.1
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// Defines custom string information for an assembly manifest.
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// Defines custom string information for an assembly manifest.
        /// Dragon_InPlantBusinessLogic_Release_1.10.20177.1
        /// </summary>
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

        /// <summary>
        /// Defines custom string information for an assembly manifest.
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// Defines custom string information for an assembly manifest.
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// Specifies which culture the assembly supports.
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// Specifies the version of the assembly being attributed.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// Instructs a compiler to use a specific version number for the Win32 file version resource. The Win32 file version is not required to be the same as the assembly's version number.
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// Specifies the name of a file containing the key pair used to generate a strong name.
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Defines version information for this assembly manifest, in the format Dragon_InPlantBusinessLogic_Release_1.10.20177.1
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";    
    }
}
