namespace Velledex.Dragon
{
    /// <summary>
    /// Provides assembly-level attribute values.
    /// </summary>
    public static class AssemblyAttribute
    {
        #region | Client info |

        /// <summary>
        /// Public signing key used for strong naming.
        /// </summary>
        public const string PublicKey =
            "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// Organization that the assembly belongs to.
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// Product name.
        /// </summary>
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.000.000.000";

        /// <summary>
        /// Copyright of the product.
        /// </summary>
        public const string AssemblyCopyright = "Velledex Process Management © 2015";

        /// <summary>
        /// Trademark of the product.
        /// </summary>
        public const string AssemblyTrademark = "Velledex Process Management";

        #endregion

        #region | Assembly descriptions |

        /// <summary>
        /// Culture of the assembly.
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// Assembly version information.
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// File version of the file.
        /// </summary>
        public const string AssemblyFileVersion = "1.0.0.0";

        /// <summary>
        /// Strong name signing key file.
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Extended version information.
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.000.000.000";

        #endregion
    }
}
