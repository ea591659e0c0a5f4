namespace Velledex.Dragon
{
    /// <summary>
    /// Reads the assembly attributes
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// Public key blob matching the strong name key file; keep it in step with
        /// StrongNameKeyFile whenever the key changes.
        /// </summary>
        public const string PublicKey =
            "002400000480000094000000060200000024000052534131000400000100010063EC6F56" +
            "0D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FF" +
            "DEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB" +
            "67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798" +
            "E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// Represents the Assembly Company attribute value
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// Represents the Assembly Product attribute value
        /// </summary>
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

        /// <summary>
        /// Represents the Assembly Copyright attribute value
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// Represents the Assembly Trademark attribute value
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// Represents the Assembly Culture attribute value
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// Represents the Assembly Version attribute value
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// Represents the Assembly File Version attribute value
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// Represents the Strong Name Key attribute value
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Represents the Assembly Informational Version attribute value
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

    }
}
