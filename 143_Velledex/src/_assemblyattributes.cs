using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Velledex.InPlant.Services.Platform.Upgrade.UpgradeLogic.Pc")]
[assembly: AssemblyDescription("Upgrade Logic for PC")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany(Velledex.Dragon.AssemblyAttribute.AssemblyCompany)]
[assembly: AssemblyProduct(Velledex.Dragon.AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyCopyright(Velledex.Dragon.AssemblyAttribute.AssemblyCopyright)]
[assembly: AssemblyTrademark(Velledex.Dragon.AssemblyAttribute.AssemblyTrademark)]
[assembly: AssemblyCultureAttribute(Velledex.Dragon.AssemblyAttribute.AssemblyCulture)]

[assembly: AssemblyVersion(Velledex.Dragon.AssemblyAttribute.AssemblyVersion)]
[assembly: AssemblyFileVersion(Velledex.Dragon.AssemblyAttribute.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(Velledex.Dragon.AssemblyAttribute.AssemblyInformationalVersion)]


[assembly: InternalsVisibleToAttribute("Velledex.InPlant.Services.Platform.Upgrade.Bvt" + ", PublicKey=" + Velledex.Dragon.AssemblyAttribute.PublicKey)]
// UpdateShell (234) returns the exit codes that UpdateShellLogic reads.
[assembly: InternalsVisibleToAttribute("UpdateShell")]
