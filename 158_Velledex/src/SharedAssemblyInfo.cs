#region Using  Directives
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Velledex.Dragon;
#endregion

[assembly: AssemblyConfiguration(AssemblyAttribute.PublicKey)]
[assembly: AssemblyCompany(AssemblyAttribute.AssemblyCompany)]
[assembly: AssemblyProduct(AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyCopyright(AssemblyAttribute.AssemblyCopyright)]
[assembly: AssemblyTrademark(AssemblyAttribute.AssemblyTrademark)]
[assembly: AssemblyCulture(AssemblyAttribute.AssemblyCulture)]

[assembly: AssemblyVersion(AssemblyAttribute.AssemblyVersion)]
[assembly: AssemblyFileVersion(AssemblyAttribute.AssemblyFileVersion)]

[assembly: AssemblyInformationalVersion(AssemblyAttribute.AssemblyInformationalVersion)]
