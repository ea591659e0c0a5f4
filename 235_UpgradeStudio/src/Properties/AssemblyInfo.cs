using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

// The GUID names the single-instance mutex (StartUpHandler).
[assembly: AssemblyTitle("Upgrade Studio")]
[assembly: AssemblyProduct("Upgrade Studio")]
[assembly: ComVisible(false)]
[assembly: Guid("3f6c2a1e-8d4b-4e57-9a0c-5b2d7e9f1c64")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: AssemblyVersion("1.2.0.0")]
[assembly: AssemblyFileVersion("1.2.0.0")]
