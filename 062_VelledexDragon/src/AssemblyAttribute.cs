namespace Velledex.Dragon
{
	/// <summary>
	/// Each assembly contains custom assembly attributes that are foundation for the common assemblies peculiarities.
	/// Example: all assemblies must have the same version, strong name and be built in a shared directory.
	/// Use attributes of this class to apply custom attributes to all assemblies.
	/// </summary>
	/// <remarks>
	/// The build process may rewrite this file without a prior notice.
	/// </remarks>
	public static class AssemblyAttribute
	{
		/// <summary>
		/// Hex-encoded public key that matches the strong name key file; every assembly must carry
		/// the same key.
		/// </summary>
		public const string PublicKey = @"0024000004800000940000000602000000240000525341310004000001000100" +
				@"63EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F" +
				@"970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D5" +
				@"8C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C" +
				@"243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393" +
				@"A1DC";

		public const string AssemblyCompany = @"Velledex";
		public const string AssemblyProduct = @"Dragon_Common_Release_1.10.20177.1";
		public const string AssemblyCopyright = @"Velledex © 2020";
		public const string AssemblyTrademark = @"Velledex";
		/// <summary>
		/// An empty culture marks these as neutral-culture main assemblies, not satellite
		/// assemblies.
		/// </summary>
		public const string AssemblyCulture = "";
		/// <summary>
		/// The assembly version stays fixed, so strong-name references keep binding while the file
		/// and informational versions carry the build number.
		/// </summary>
		public const string AssemblyVersion = @"1.0.0.0";
		public const string AssemblyFileVersion = @"1.10.20177.1";

		public const string StrongNameKeyFile = @"Velledex.snk";

		public const string AssemblyInformationalVersion = @"Dragon_Common_Release_1.10.20177.1";
	}
}
