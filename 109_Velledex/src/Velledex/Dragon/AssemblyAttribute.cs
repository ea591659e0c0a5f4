namespace Velledex.Dragon
{
    /// <summary>
    /// Contains an easily accessible set of version and StrongNameKey values.
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// This value contains the value used to sign the assembly. It is used during assembly validation.
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// This value contains the AssemblyCompany value set AssemblyInfo.cs during build.
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// This value contains the AssemblyProduct value set AssemblyInfo.cs during build.
        /// </summary>
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

        /// <summary>
        /// This value contains the AssemblyCopyright value set AssemblyInfo.cs during build.
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// This value contains the AssemblyTrademark value set AssemblyInfo.cs during build.
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// This value contains the AssemblyCulture value set AssemblyInfo.cs during build.
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// This value contains the AssemblyVersion value set AssemblyInfo.cs during build.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// This value contains the AssemblyVersion value set AssemblyInfo.cs during build.
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// This value contains the StrongNameKeyFile used for strong name signing the assembly.
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// This value contains the AssemblyInformationalVersion value set AssemblyInfo.cs during build.
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
    }
}
