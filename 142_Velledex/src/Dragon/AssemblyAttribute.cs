using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;
namespace Velledex.Dragon
{
    /// <summary>
    /// Contains constant strings that define assembly metadata. 
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// Sets the public key of the assembly. This will be used by other assemblies that reference this one and 
        /// need to be signed with the same key. 
        /// </summary>
        public const string PublicKey =
"002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// Sets the company name of the assembly producer. This will be embedded into the assembly and can be viewed 
        /// by right-clicking it in Windows explorer. 
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// Sets the product name of the assembly. This will be embedded into the assembly and can be viewed 
        /// by right-clicking it in Windows explorer. 
        /// </summary>
        public const string AssemblyProduct = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";

        /// <summary>
        /// Sets the copyright name of the assembly. This will be embedded into the assembly and can be viewed 
        /// by right-clicking it in Windows explorer.  
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        /// <summary>
        /// Sets the trademark name of the assembly, if any. This will be embedded into the assembly and can be viewed 
        /// by right-clicking it in Windows explorer. 
        /// </summary> 
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// Sets the supported cultures of the asssembly. This will be embedded into the assembly and can be viewed 
        /// by right-clicking it in Windows explorer. 
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// Sets the assembly version. This will be used at compile time to resolve references and also by the 
        /// runtime to resolve assemblies at load time. Assemblies with the same name but different versions are treated 
        /// as completely different, even by the CLR. This should follow the Semver spec as much as possible. 
        /// In the event two assemblies need to be deployed side-by-side, change this number. 
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        /// <summary>
        /// Sets the assembly file version. This will be embedded into the assembly and viewable by right-clicking
        /// the assembly in Windows Explorer. This is useful to distinguish an assembly's informational revision 
        /// without disrupting its true version number, set by the \c AssemblyVersion. 
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

        /// <summary>
        /// Specifies the location of the Strong Name snk key to be used for signing the assembly. This must be located 
        /// somewhere in your source tree, in the same location as the .csproj file. If string.Empty, no signing
        /// will be applied. 
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        /// <summary>
        /// Used to embed version and other information describing the assembly. This will be attached to the assembly
        /// along with its build number release to subversion, if applicable. 
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_InPlantBusinessLogic_Release_1.10.20177.1";
    }
}
