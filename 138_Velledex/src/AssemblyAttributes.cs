using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle(Velledex.Dragon.AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyDescription(Velledex.Dragon.AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyConfiguration(Velledex.Dragon.AssemblyAttribute.AssemblyConfiguration)]
[assembly: AssemblyCompany(Velledex.Dragon.AssemblyAttribute.AssemblyCompany)]
[assembly: AssemblyProduct(Velledex.Dragon.AssemblyAttribute.AssemblyProduct)]
[assembly: AssemblyCopyright(Velledex.Dragon.AssemblyAttribute.AssemblyCopyright)]
[assembly: AssemblyTrademark(Velledex.Dragon.AssemblyAttribute.AssemblyTrademark)]
[assembly: AssemblyCulture(Velledex.Dragon.AssemblyAttribute.AssemblyCulture)]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(true)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("cd49cccf-c28e-44ad-ade1-3f3f18d88725")]

// Version information for an assembly consists of the following four values:
//
//        Major Version
//        Minor Version 
//        Build Number
//        Revision
//
// You can specify all the values or you can default the Build and Revision Numbers 
// by using the '*' as shown below:
[assembly: AssemblyVersion(Velledex.Dragon.AssemblyAttribute.AssemblyVersion)]
[assembly: AssemblyFileVersion(Velledex.Dragon.AssemblyAttribute.AssemblyFileVersion)]

//Track the build version for Download Details
[assembly: AssemblyInformationalVersion(Velledex.Dragon.AssemblyAttribute.AssemblyInformationalVersion)]
