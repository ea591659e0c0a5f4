using System.Reflection;
using System.Runtime.CompilerServices;

#region AssemblyAttribute

namespace Velledex.Dragon
{
    public static class AssemblyAttribute
    {
        /// <summary>
        /// The key hex is split across several literals; concatenating constant strings still
        /// yields a compile-time constant.
        /// </summary>
        public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100" +
                                              "63EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667" +
                                              "B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662" +
                                              "C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8" +
                                              "307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7" +
                                              "F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";
        public const string AssemblyCompany = "Velledex";
        public const string AssemblyProduct = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
        public const string AssemblyCopyright = "Velledex © 2020";
        public const string AssemblyTrademark = "Velledex";
        public const string AssemblyCulture = "";
        /// <summary>
        /// AssemblyVersion is what strong-name binding compares, so it can stay fixed while the
        /// file version differs.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";
        public const string AssemblyFileVersion = "1.10.20177.1";
        public const string StrongNameKeyFile = "Velledex.snk";
        public const string AssemblyInformationalVersion = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
    }
}
#endregion AssemblyAttribute
