namespace Velledex.Dragon
{
    /// <summary>
    /// This is a class that holds version and copyright information for assemblies. 
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// This field holds the public key of the assembly's strong name.
        /// </summary>
        public const string PublicKey =
           "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// This field holds the company name of the assembly.
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// This field holds the product name the assembly is associated with.
        /// </summary>
        public const string AssemblyProduct = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";

        /// <summary>
        /// This field holds the copyright information about the assembly.
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// This field contains the trademark associated with the assembly
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// This field holds the culture information of the assembly.
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// This field holds full version information for the assembly.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// This field holds the FILE version of the assembly.
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// This field holds the Public and Private key file used to sign the .NET assembly.
        /// On each project this file should be found in the Solution root.
        /// When you are renamimg the solution, forks or row of, you should also rename this file and change the file reference below.
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Carries the same text as AssemblyProduct. Its last part repeats AssemblyFileVersion,
        /// unlike AssemblyVersion, so all three should be updated together when the release
        /// changes.
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
    }
}
