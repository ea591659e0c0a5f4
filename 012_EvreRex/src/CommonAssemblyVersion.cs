using System.Reflection;
[assembly: ObfuscateAssemblyAttribute(false)]
