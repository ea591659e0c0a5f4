/*
 * Holds the assembly's identity metadata as compile-time string constants, so attribute
 * declarations can take them as arguments. It also turns delay signing off at assembly level, so
 * the strong name is applied in full at build time rather than reserved for later.
 */
using System.Reflection;

#region Private Public Key

[assembly: AssemblyDelaySign(false)]

namespace Velledex.Dragon
{
    public static class AssemblyAttribute
    {
        /// <summary>
        /// Public half of the strong-name key in Velledex.snk; it has to match that key file for
        /// references that use it.
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";
        public const string AssemblyCompany = "Velledex";
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
        public const string AssemblyCopyright = "Velledex © 2020";
        public const string AssemblyTrademark = "Velledex";
        public const string AssemblyCulture = "";
        /// <summary>
        /// Kept apart from AssemblyFileVersion because the runtime binds strong-named references by
        /// this value: changing it breaks references built against the old one, while the file
        /// version can change on its own.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";
        public const string AssemblyFileVersion = "1.10.20177.1";
        public const string StrongNameKeyFile = "Velledex.snk";
        public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
    }
}

#endregion
