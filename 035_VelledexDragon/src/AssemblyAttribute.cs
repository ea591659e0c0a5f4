using System;
namespace Velledex.Dragon 
{
    
    /// <summary>
    ///  Class holding all explicit attribute for the assemblies
    /// </summary>
    public static class AssemblyAttribute 
    {
        /// <summary>
        /// PublicKey value for the strong name key file 
        /// </summary>
        public const String PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// Assembly company value
        /// </summary>
        public const String AssemblyCompany = "Velledex";

        /// <summary>
        /// Assembly project value
        /// </summary>
        public const String AssemblyProduct = "Dragon_Common_Release_1.10.20177.1";

        /// <summary>
        /// Assembly copyright value
        /// </summary>
        public const String AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// Assembly trademark value
        /// </summary>
        public const String AssemblyTrademark = "Velledex";

        /// <summary>
        /// Assembly culture value
        /// </summary>
        public const String AssemblyCulture = "";

        /// <summary>
        /// AssemblyVersion stays fixed while AssemblyFileVersion carries the build number, so
        /// references bound to this strong name need not change with each build.
        /// </summary>
        public const String AssemblyVersion = "1.0.0.0";
        public const String AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// The key file named here is expected to match PublicKey above, or assemblies signed with
        /// it will not match references that use that key.
        /// </summary>
        public const String StrongNameKeyFile = "Velledex.snk";


        /// <summary>
        /// Matches AssemblyProduct, so both are updated together for a release.
        /// </summary>
        public const String AssemblyInformationalVersion = "Dragon_Common_Release_1.10.20177.1";
    }
}
