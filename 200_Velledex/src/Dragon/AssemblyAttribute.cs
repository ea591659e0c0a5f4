/*
 * Groups assembly identity, signing and version values as const strings; since they are const, the
 * compiler copies their values into any assembly that references them when it is compiled.
 */
namespace Velledex.Dragon
{
	public static class AssemblyAttribute
	{
		/// <summary>
		/// The key is split over several literals joined with +, which the compiler folds into one
		/// constant, so it stays usable as a const attribute argument.
		/// </summary>
		public const string PublicKey = "002400000480000094" +
			"000000060200000024000052534131000400000100010063EC6F560D67E0DE" +
			"2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3F" +
			"FDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F9" +
			"42ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AF" +
			"BF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";
		public const string AssemblyCompany = "Velledex";
		public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
		public const string AssemblyCopyright = "Velledex © 2020";
		public const string AssemblyTrademark = "Velledex";
		public const string AssemblyCulture = ""; 
		public const string AssemblyVersion = "1.0.0.0";
		public const string AssemblyFileVersion = "1.10.20177.1";
		public const string StrongNameKeyFile = "Velledex.snk";
		/// <summary>
		/// Built from AssemblyProduct, so this value follows the product string without a second
		/// literal to keep in step.
		/// </summary>
		public const string AssemblyInformationalVersion = AssemblyProduct;
	}
}
