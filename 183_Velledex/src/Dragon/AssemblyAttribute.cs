using Velledex.Dragon.Utility;
 
namespace Velledex.Dragon
{
    /// <summary>
    /// This class contains assembly attribute values.
    /// </summary>
    public static class AssemblyAttribute
    {
        #region Constants

        /// <summary>Strong named key's public key</summary>
        public const string PublicKey =
            "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";
        
        [ShowInBuildProperties]
        /// <summary>Assembly's Company</summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// Holds the same build string as AssemblyInformationalVersion, so both carry the full
        /// release label.
        /// </summary>
        [ShowInBuildProperties]
        /// <summary>Assembly's Product</summary>
        public const string AssemblyProduct = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
        
        [ShowInBuildProperties]
        /// <summary>Assembly's Copyright</summary>
        public const string AssemblyCopyright =
            "Velledex © 2020";
         
        [ShowInBuildProperties]
        /// <summary>Assembly's Trademark</summary>
        public const string AssemblyTrademark =
            "Velledex";

        /// <summary>Assembly's Culture</summary>
        public const string AssemblyCulture = "";
         
        [ShowInBuildProperties]
        /// <summary>Assembly's Version</summary>
        public const string AssemblyVersion = "1.0.0.0";
            
        [ShowInBuildProperties]
        /// <summary>Assembly's File Version</summary>
        public const string AssemblyFileVersion = "1.10.20177.1";
        
        /// <summary>Strong named key's file</summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Assembly Informational Version
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
        #endregion
    }
}
