using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Velledex")]
[assembly: AssemblyProduct(Velledex.Dragon.AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyCopyright("Velledex © 2020")]
[assembly: AssemblyTrademark("Velledex")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion(Velledex.Dragon.AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyInformationalVersion(Velledex.Dragon.AssemblyAttribute.AssemblyProduct)]

[assembly: ComVisible(false)]

