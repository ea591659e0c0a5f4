namespace Velledex.Dragon
{
    /// <summary>
    /// Adds assembly Level attributes
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// The public key of Configuration Manager Application. This is to ensure that the assembly can be loaded
        /// into the Process External To Field Device process by the Platform Communication Server.
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application. Used to check if the copyright owner is Velledex.
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application. Used by Software Revision Management System.
        /// </summary>
        public const string AssemblyProduct = "CMA_Release_1.4.20114.1";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application. Used to check if the copyright 
        /// holder is Copyright owner is Velledex
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application. Used to check if the copyright owner is Velledex.
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application. Used to check if culture property is Empty.
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application. Used by CMA for versioning.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application. Used by Software Revision Management System.
        /// </summary>
        public const string AssemblyFileVersion = "1.4.20114.1";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application. Used in the Assembly Class.
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Tagged in the Assembly of Configuration Manager Application for versioning.
        /// </summary>
        public const string AssemblyInformationalVersion = "CMA_Release_1.4.20114.1";
    }
}
