/*
 * Holds assembly metadata as compile-time string constants. Because they are const, they can be
 * used directly as attribute arguments, which only accept constant expressions. The class has no
 * state or behavior.
 */
using System.Diagnostics.CodeAnalysis;

namespace Velledex.Dragon
{
    [SuppressMessage( "Style", "IDE0040:Add accessibility modifiers", Justification = "Any accessibility is acceptable" )]
    public static class AssemblyAttribute
    {
        /// <summary>
        /// The hex key is split over several verbatim literals; concatenating constants is folded
        /// at compile time, so PublicKey stays a const usable in attributes.
        /// </summary>
        public const string PublicKey = @"0024000004800000940000000602000000240000525341310004000001000100" +
                                        @"63EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F9" +
                                        @"70B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C" +
                                        @"73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243" +
                                        @"FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        public const string AssemblyCompany = "Velledex";
        public const string AssemblyProduct = "Dragon_ApplicationBusinessLogic_Release_1.10.20177.1";
        public const string AssemblyCopyright = "Velledex © 2020";
        public const string AssemblyTrademark = "Velledex";
        public const string AssemblyCulture = "";
        /// <summary>
        /// AssemblyVersion is the value strong-name binding compares, unlike AssemblyFileVersion
        /// below, so changing it affects which references resolve to this assembly.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";
        public const string AssemblyFileVersion = "1.10.20177.1";
        public const string StrongNameKeyFile = @"Velledex.snk";
        public const string AssemblyInformationalVersion = "Dragon_ApplicationBusinessLogic_Release_1.10.20177.1";
    }
}
