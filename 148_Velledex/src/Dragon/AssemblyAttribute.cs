/*
 * Central string constants for assembly-level attributes such as company, product, version and
 * strong-name key. Because they are const, each value is copied into any assembly that references
 * it when that assembly is compiled.
 */
namespace Velledex.Dragon
{
	using System;
	using System.Reflection;
	
	public static class AssemblyAttribute
	{
		public const String PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";
		public const String AssemblyCompany = "Velledex";
		/// <summary>
		/// The product and informational-version strings end with the same number as
		/// AssemblyFileVersion, so a version bump means editing all three.
		/// </summary>
		public const String AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
		public const String AssemblyCopyright = "Velledex © 2020";
		public const String AssemblyTrademark = "Velledex";
		public const String AssemblyCulture = "";
		public const String AssemblyVersion = "1.0.0.0";
		public const String AssemblyFileVersion = "1.10.20177.1";
		public const String StrongNameKeyFile = "Velledex.snk";
		public const String AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
	}
}
