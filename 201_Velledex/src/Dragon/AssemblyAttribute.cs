using System.Reflection;

namespace Velledex.Dragon
{
    /// <summary>
    /// String constants rather than attributes, so they can be used in attribute arguments, which
    /// must be compile-time constants.
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
		/// Public key for delay-signed assemblies.
		/// </summary>
		public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

		//
		// Attributes for this assembly
		//
        public const string AssemblyCompany      = "Velledex";

        public const string AssemblyProduct      = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

        public const string AssemblyCopyright    = AssemblyCompany + " © 2020";
        public const string AssemblyTrademark    = AssemblyCompany;
        /// <summary>
        /// An empty culture marks a neutral main assembly rather than a satellite resource
        /// assembly.
        /// </summary>
        public const string AssemblyCulture      = "";

		/// <summary>
		/// AssemblyVersion is the version number for this assembly.
		/// </summary>
		public const string AssemblyVersion         = "1.0.0.0";

		/// <summary>
		/// AssemblyFileVersion is the version number for the associated file. 
		/// </summary>
		public const string AssemblyFileVersion     = "1.10.20177.1";
        /// <summary>
        /// Used for the strong name; signing must agree with the public key above for delay signing
        /// to verify.
        /// </summary>
        public const string StrongNameKeyFile       = "Velledex.snk";

		/// <summary>
		/// AssemblyInformationalVersion is the current "release name" given to this build.
		/// </summary>
		public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
	}
}
