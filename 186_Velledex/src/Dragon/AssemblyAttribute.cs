/*
 * Records the assembly's version, COM visibility and descriptive metadata as assembly attributes,
 * and repeats the same values as string constants in a static class so other code can use them at
 * compile time. The attribute arguments are literals, not references to these constants, so a
 * value changed in one place must be changed in the other by hand.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;



// Version information
	[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]

// Strong name key file (SNK)

// Accessibility
	[assembly: System.Runtime.InteropServices.ComVisible(false)]

// Assembly information
	[assembly: System.Reflection.AssemblyCompany("Velledex")]
	[assembly: System.Reflection.AssemblyCopyright("Velledex © 2020")]
	[assembly: System.Reflection.AssemblyProduct("Dragon_PlatcommBusinessLogic_Release_1.10.20177.1")]
	[assembly: System.Reflection.AssemblyFileVersion("1.10.20177.1")]
	[assembly: System.Reflection.AssemblyInformationalVersion("Dragon_PlatcommBusinessLogic_Release_1.10.20177.1")]
	[assembly: System.Reflection.AssemblyTrademark("Velledex")]


namespace Velledex.Dragon {
	public static class AssemblyAttribute {
		/// <summary>
		/// Hexadecimal text of the strong-name public key. Because it is a const, it is copied into
		/// each assembly that reads it at compile time, so those assemblies must be rebuilt after a
		/// change.
		/// </summary>
		public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";
		public const string AssemblyCompany = "Velledex";
		public const string AssemblyProduct = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
		public const string AssemblyCopyright = "Velledex © 2020";
		public const string AssemblyTrademark = "Velledex";
		public const string AssemblyCulture = "";
		public const string AssemblyVersion = "1.0.0.0";
		public const string AssemblyFileVersion = "1.10.20177.1";
		public const string StrongNameKeyFile = @"Velledex.snk";
		public const string AssemblyInformationalVersion = "Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
	}
}
