using System.Reflection;
using Velledex.Dragon;

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components.  If you need to access a type in this assembly from
// COM, set the ComVisible attribute to true on that type.
[assembly: System.Runtime.InteropServices.ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: System.Runtime.InteropServices.Guid("ab9d333f-986e-4740-8c43-6fde06ea61f7")]

[assembly: System.CLSCompliant(true)]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyDescription("Installs files within a number of packages")]
[assembly: AssemblyProduct(AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyTitle("Bootstrapper_Installer_CF.Core.Release.WEC800")]
[assembly: AssemblyCopyright(AssemblyAttribute.AssemblyCopyright)]
[assembly: AssemblyCompany(AssemblyAttribute.AssemblyCompany)]
[assembly: AssemblyCulture(AssemblyAttribute.AssemblyCulture)]
[assembly: AssemblyVersion(AssemblyAttribute.AssemblyVersion)]
[assembly: AssemblyFileVersion(AssemblyAttribute.AssemblyFileVersion)]

namespace Velledex.Dragon {
    public static class AssemblyAttribute {
        /// <summary>
        /// Contains the public key for verifying "Friend" assemblies.
        /// </summary>
        /// <seealso cref="System.Runtime.CompilerServices.InternalsVisibleToAttribute"/>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyCompanyAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyCompanyAttribute" />
        public const string AssemblyCompany =
            #region AssemblyCompany
            "Velledex";
            #endregion

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyProductAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyProductAttribute" />
        public const string AssemblyProduct =
            #region AssemblyProduct
            "Dragon_Common_Release_1.10.20177.1";
            #endregion

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyCopyrightAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyCopyrightAttribute" />
        public const string AssemblyCopyright =
            #region AssemblyCopyright
            "Velledex © 2020";
            #endregion

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyTrademarkAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyTrademarkAttribute" />
        public const string AssemblyTrademark =
            #region AssemblyTrademark
            "Velledex";
            #endregion

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyCultureAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyCultureAttribute" />
        public const string AssemblyCulture =
            #region AssemblyCulture
            "";
            #endregion

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyVersionAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyVersionAttribute" />
        public const string AssemblyVersion =
            #region AssemblyVersion
            "1.0.0.0";
            #endregion

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyFileVersionAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyFileVersionAttribute" />
        public const string AssemblyFileVersion =
            #region AssemblyFileVersion
            "1.10.20177.1";
            #endregion

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyKeyFileAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyKeyFileAttribute" />
        public const string StrongNameKeyFile =
            #region StrongNameKeyFile
            "Velledex.snk";
            #endregion

        /// <summary>
        /// A constant for use in applying the <see cref="AssemblyInformationalVersionAttribute"/> attribute to an assembly.
        /// </summary>
        /// <seealso cref="AssemblyInformationalVersionAttribute" />
        public const string AssemblyInformationalVersion =
            #region AssemblyInformationalVersion
            "Dragon_Common_Release_1.10.20177.1";
            #endregion
    }
}
