using System.Reflection;
using System.Security.Permissions;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly:AssemblyTitle("TOA Interface")]
[assembly:AssemblyDescription("")]

[assembly:AssemblyProduct("Dragon_Common_Release_1.10.20177.1")]
[assembly:AssemblyCopyright("Velledex © 2020")]
[assembly:AssemblyTrademark("Velledex")]
[assembly:AssemblyCulture("")]

[assembly:ReflectionPermission(SecurityAction.RequestMinimum, MemberAccess = true)]
