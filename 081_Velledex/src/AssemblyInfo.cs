using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Velledex.Dragon;

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your project.

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components.  If you need to access a type in this assembly from
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("adc952e1-44ef-4dc8-aab3-6dba04c9b3cc")]

// Following information is for Version and Product/Assembly description, this will be use to uniquely identify the collection
// and set the appropriate values in source files during build process.
[assembly: AssemblyCompany(AssemblyAttribute.AssemblyCompany)]
[assembly: AssemblyProduct(AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyCopyright(AssemblyAttribute.AssemblyCopyright)]
[assembly: AssemblyTrademark(AssemblyAttribute.AssemblyTrademark)]
[assembly: AssemblyCulture(AssemblyAttribute.AssemblyCulture)]

[assembly: AssemblyVersion(AssemblyAttribute.AssemblyVersion)]
[assembly: AssemblyFileVersion(AssemblyAttribute.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(AssemblyAttribute.AssemblyInformationalVersion)]
[assembly: AssemblyDescription(AssemblyAttribute.AssemblyInformationalVersion)]
[assembly: AssemblyDelaySign(false)]
