namespace Velledex.Dragon
{
    /// <summary>
    /// Common data for assembly attributes. <para />
    /// Note: this aggregate class allows the "public" values to be compile-time constants so that they 
    /// can be used in attributes. Values declared as static readonly cannot be used in attributes.<para>
    /// If you make a change to any of these values, be sure to: <para />
    /// ........1. re-build the Common library to verify that your change does not break any compilations<para />
    /// ........2. check-in the Common library changes ASAP. This will cause every Visual Studio solution 
    /// that references the Common libary to get the updated files.
    /// </para>
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// Strong-Name public key. Used to verify that a casually named DLL is from our company. 
        /// This public key verifies the private key used when building the assembly. <see cref="StrongNameKeyFile"/><para />
        /// See Coding Standards for more information.
        /// </summary>
        public const string PublicKey = 
                @"002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// Assembly company information.
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// Assembly product information.
        /// </summary>
        public const string AssemblyProduct = "Dragon_Common_Release_1.10.20177.1";

        /// <summary>
        /// Assembly copyright information.
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// Assembly trademark information.
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// Assembly culture.
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// Assembly version. This value comes from the Common library assembly. It is assigned to all Dragon assembly version values.
        /// </summary>
        /// <remarks>
        /// TO SET THE VALUE IN CODE USE THE FOLLOWING:
        /// [assembly: System.Reflection.AssemblyVersion(AssemblyAttribute.AssemblyVersion)]
        /// [assembly: System.Reflection.AssemblyFileVersion(AssemblyAttribute.AssemblyFileVersion)]
        /// [assembly: System.Reflection.AssemblyInformationalVersion(AssemblyAttribute.AssemblyInformationalVersion)]
        /// </remarks>
        public const string AssemblyVersion = "1.0.0.0"; // NOTE: we have to keep this as the AssemblyVersion and not depend on gitversion because we may update one assembly but not all, and could easily get Unexpected Behavior type errors due to version mismatch.

        /// <summary>
        /// Assembly file version. This value comes from the Common library assembly. 
        /// </summary>
        /// <remarks>
        /// TO SET THE VALUE IN CODE USE THE FOLLOWING:
        /// [assembly: System.Reflection.AssemblyVersion(AssemblyAttribute.AssemblyVersion)]
        /// [assembly: System.Reflection.AssemblyFileVersion(AssemblyAttribute.AssemblyFileVersion)]
        /// [assembly: System.Reflection.AssemblyInformationalVersion(AssemblyAttribute.AssemblyInformationalVersion)]
        /// </remarks>
        public const string AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// The file name of the .snk's file associated with the Public Key token. Used to get the strong name.
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Assembly informational version.
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_Common_Release_1.10.20177.1";
    }
}
