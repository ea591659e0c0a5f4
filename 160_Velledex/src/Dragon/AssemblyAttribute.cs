using System.Security.Permissions;

namespace Velledex.Dragon
{
// ReSharper disable UnusedMember.Global
    /// <summary>
    /// Describes the attributes of the assembly
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// Public key of digital signature
        /// </summary>
        public const string PublicKey =
@"002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486" +
@"D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC" +
@"129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622" +
@"202D82A88798E782FB2515490C00ABBBDE8BF393A1DC"; 

        /// <summary>
        /// Name of the organization that owns the current assembly.
        /// </summary>
        public const string AssemblyCompany = @"Velledex";
        /// <summary>
        /// Name of the product this assembly is part of.
        /// </summary>
        public const string AssemblyProduct = @"Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
        /// <summary>
        /// Copyright notice
        /// </summary>
        public const string AssemblyCopyright = @"Velledex © 2020";
        /// <summary>
        /// Optional text of the assembly trademark
        /// </summary>
        public const string AssemblyTrademark = @"Velledex";
        /// <summary>
        /// Must be not localizable, thus empty
        /// </summary>
        public const string AssemblyCulture = @"";
        /// <summary>
        /// Internals .Net version of the assembly
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";
        /// <summary>
        /// Visible version of the assembly in Windows Explorer
        /// </summary>
        public const string AssemblyFileVersion = @"1.10.20177.1";
        /// <summary>
        /// File name of the stong name key file (the public/private key pair) that sign this assembly
        /// </summary>
        public const string StrongNameKeyFile = @"Velledex.snk";
        /// <summary>
        /// Assembly version, containing machine-readable build information
        /// </summary>
        public const string AssemblyInformationalVersion = @"Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
    }
}
