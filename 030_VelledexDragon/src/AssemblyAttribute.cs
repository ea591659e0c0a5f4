/*
 * Collects strong-name, versioning and descriptive strings as compile-time constants for
 * assembly-level attributes, built from a few private parts. Because every member is const, each
 * use is folded in when compiled, so a change to a private part reaches the public values it feeds
 * only after a rebuild.
 */
using System.Reflection;

namespace Velledex.Dragon
{
    public static class AssemblyAttribute

    {
        /// <summary>
        /// Assemblies Public Key 
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131" +
            "000400000100010063EC6F560D67E0DE" +
            "2152486D9BA3FEA26AFDF2BF15A9F7CC" +
            "9667B6AC7FE347F970B0F7BFF03BC3FF" +
            "DEADCC885E3F144276A4E662C8EE8273" +
            "0FAAC129C809D58C73844B1A06C3F942" +
            "ABC6C6AB67D8307194A02B756C3BD7BB" +
            "7E180D84C1D2C243FA51C47C070AFBF7" +
            "F622202D82A88798E782FB2515490C00" +
            "ABBBDE8BF393A1DC";

        public const string AssemblyCompany = "Velledex";
        /// <summary>
        /// The product name and the informational version both take the release string, so the two
        /// always match.
        /// </summary>
        public const string AssemblyProduct = AssemblyRelease;
        /// <summary>
        /// Produces "Velledex © 2020" from the year constant.
        /// </summary>
        public const string AssemblyCopyright = "Velledex © " + AssemblyYear;
        public const string AssemblyTrademark = "Velledex";
        public const string AssemblyCulture = "";
        private const string AssemblyYear = "2020";
        public const string AssemblyVersion = "1.0.0.0";                    // Product Version
        /// <summary>
        /// The file version follows the build number, while AssemblyVersion stays fixed: "1.10." +
        /// "20177" + "." + "1" gives "1.10.20177.1".
        /// </summary>
        public const string AssemblyFileVersion = AssemblyBuildNumber;      // Build Version
        private const string PublicKeyFile = "Velledex.snk";
        public const string StrongNameKeyFile = PublicKeyFile;

        /// <summary>
        /// With the current state suffix this yields "Dragon_ApplicationBusinessLogic_Release_"
        /// followed by the build number.
        /// </summary>
        private const string AssemblyRelease = "Dragon_ApplicationBusinessLogic" + AssemblyDevelopmentState + "_" + AssemblyBuildNumber;
        public const string AssemblyInformationalVersion = AssemblyRelease;


        private const string AssemblyBuildNumber = "1.10." + BuildNumber;
        private const string BuildNumber = DevelopmentBuild + "." + PrivateBuild;
        /// <summary>
        /// Joined with PrivateBuild as "DevelopmentBuild.PrivateBuild", it forms the third and
        /// fourth parts of the file version.
        /// </summary>
        private const string DevelopmentBuild = "20177";

        private const string PrivateBuild = "1";

        #region This is to set as demanded and required
        // Release/Integration/Development ...
        private const string AssemblyDevelopmentState = "_Release";

        #endregion This is to set as demanded and required
    }
}
