namespace Velledex.Dragon
{
    using System.Reflection;
    using System.Runtime.CompilerServices;

/// <summary>
    /// Builder information; 
    /// this class will be converted to "AssemblyInfo.cs" during the build
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// A key that produces a strong name when used with sn.exe.
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// The information name.
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// The information name.
        /// </summary>
        public const string AssemblyProduct = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";

        /// <summary>
        /// The copyright used in the version info.
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// The trademark used in the version info.
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// The culture.
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// The managed version.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// The unmanaged version. Note that managed version is unconditionally set as 1.0.0.0!
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// The strong-name file name.
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";
        
        /// <summary>
        /// The information version. (like "0.19.6")
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
    }
}
