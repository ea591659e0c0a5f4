namespace Velledex.Dragon
{
	/// <summary>
	/// Specifies the various Microsoft .NET Framework assembly attributes as constants.
	/// </summary>
	public static class AssemblyAttribute
	{
		/// <summary>
		/// Specifies the RSA public key string for assignment in the <see cref="System.Reflection.AssemblyKeyFileAttribute.KeyFile"/> property.
		/// </summary>
		public const string PublicKey = "00240000048000009400000006020000002400005253413100040000010001006" +
		    "3EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F" +
		    "970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D5" +
		    "8C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C" +
		    "243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393" +
		    "A1DC";
		/// <summary>
		/// Specifies the <see cref="System.Reflection.AssemblyCompanyAttribute"/> value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyCompany</code> attribute.
		/// </summary>
		public const string AssemblyCompany = "Velledex";
			
		/// <summary>
		/// Specifies the <see cref="System.Reflection.AssemblyProductAttribute"/> value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyProduct</code> attribute.
		/// </summary>
		public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
			
		/// <summary>
		/// Specifies the <see cref="System.Reflection.AssemblyCopyrightAttribute"/> value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyCopyright</code> attribute.
		/// </summary>
		public const string AssemblyCopyright = "Velledex © 2020";
			
		/// <summary>
		/// Specifies the <see cref="System.Reflection.AssemblyTrademarkAttribute"/> value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyTrademark</code> attribute.
		/// </summary>
		public const string AssemblyTrademark = "Velledex";
			
		/// <summary>
		/// Specifies the <see cref="System.Reflection.AssemblyCultureAttribute"/> value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyCulture</code> attribute.
		/// </summary>
		public const string AssemblyCulture = "";
			
		/// <summary>
		/// Specifies the assembly version value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyVersion</code> attribute.
		/// </summary>
		public const string AssemblyVersion = "1.0.0.0";
			
		/// <summary>
		/// Specifies the assembly version value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyFileVersion</code> attribute.
		/// </summary>
		public const string AssemblyFileVersion = "1.10.20177.1";
			
		/// <summary>
		/// Specifies the <see cref="System.Reflection.AssemblyKeyFileAttribute"/> value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyKeyFile</code> attribute.
		/// </summary>
		public const string StrongNameKeyFile = @"Velledex.snk";
			
		/// <summary>
		/// Specifies the <see cref="System.Reflection.AssemblyInformationalVersionAttribute"/> value for assignment in the <code>AssemblyInfo</code> class through the <code>AssemblyInformationalVersion</code> attribute.
		/// </summary>
		public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
	}
}
