namespace Velledex.Dragon
{
    /// <summary>
    /// This class is used to create a common assembly info for all the assemblies
    /// created in the Dragon Solution.
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// This is the strong-named assembly. Public Key.
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// This is the company name.
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// This is the product name.
        /// </summary>
        public const string AssemblyProduct = @"Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

        /// <summary>
        /// This is the product copyright.
        /// </summary>
        public const string AssemblyCopyright = @"Velledex © 2020";

        /// <summary>
        /// This is the product trademark.
        /// </summary>
        public const string AssemblyTrademark = @"Velledex";

        /// <summary>
        /// This is the product culture. Empty denotes invariant culture.
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// This is the assembly version.
        /// </summary>
        public const string AssemblyVersion = @"1.0.0.0";

        /// <summary>
        /// This is the assembly file version.
        /// </summary>
        public const string AssemblyFileVersion = @"1.10.20177.1";

        /// <summary>
        /// This is the assembly strong name pair file.
        /// </summary>
        public const string StrongNameKeyFile = @"Velledex.snk";

        /// <summary>
        /// This is the assembly informational version.
        /// </summary>
        public const string AssemblyInformationalVersion = @"Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
    }
}
