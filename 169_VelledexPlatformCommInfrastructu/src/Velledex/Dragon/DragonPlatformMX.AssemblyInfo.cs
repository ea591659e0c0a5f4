using System.Reflection;
using System.Runtime.InteropServices;
using Velledex.Dragon;

[assembly: AssemblyCompany(AssemblyAttribute.AssemblyCompany)]
[assembly: AssemblyProduct(AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyTrademark(AssemblyAttribute.AssemblyTrademark)]
[assembly: AssemblyCopyright(AssemblyAttribute.AssemblyCopyright)]
[assembly: AssemblyCulture(AssemblyAttribute.AssemblyCulture)]
[assembly: AssemblyVersion(AssemblyAttribute.AssemblyVersion)]
[assembly: AssemblyFileVersion(AssemblyAttribute.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(AssemblyAttribute.AssemblyInformationalVersion)]

[assembly: ComVisible(false)]

namespace Velledex.Dragon
{
    public static class AssemblyAttribute
    {
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        // Attribute names
        public const string AssemblyCompany = "Velledex";
        public const string AssemblyProduct = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
        public const string AssemblyCopyright = "Velledex © 2020";
        public const string AssemblyTrademark = "Velledex";
        public const string AssemblyCulture = "";
        public const string AssemblyVersion = "1.0.0.0";
        public const string AssemblyFileVersion = "1.10.20177.1";
        public const string StrongNameKeyFile = "Velledex.snk";
        public const string AssemblyInformationalVersion = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";

    }
}
