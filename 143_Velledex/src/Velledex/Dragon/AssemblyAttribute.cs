namespace Velledex.Dragon
{
	/// <summary>
	/// 	Contains global assembly level attributes that can easily be shared amongst all assemblies.
	/// </summary>
	public static class AssemblyAttribute
    {
		/// <summary>
		/// 	The assemblies public key if it is a strong named assembly.
		/// </summary>
		public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100" +
			"63EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF" +
			"03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942A" +
			"BC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82" +
			"A88798E782FB2515490C00ABBBDE8BF393A1DC";

		/// <summary>
		/// 	The name of the company this assembly is a part of.
		/// </summary>
		public const string AssemblyCompany = "Velledex";

		/// <summary>
		/// 	The name of the product this assembly is a part of.
		/// </summary>
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

		/// <summary>
		/// 	The copyright of this assembly.
		/// </summary>
		public const string AssemblyCopyright = "Velledex © 2020";

		/// <summary>
		/// 	The trademark of this assembly.
		/// </summary>
		public const string AssemblyTrademark = "Velledex";

		/// <summary>
		/// 	The culture of this assembly.
		/// </summary>
		public const string AssemblyCulture = "";

		/// <summary>
		/// 	The version of this assembly.
		/// </summary>
		public const string AssemblyVersion = "1.0.0.0";

		/// <summary>
		/// 	The file version of this assembly.
		/// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

		/// <summary>
		/// 	The strong name key file used to sign this assembly.
		/// </summary>
		public const string StrongNameKeyFile = "Velledex.snk";

		/// <summary>
		/// 	The informational version of this assembly.
		/// </summary>
		public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
	}
}
