using System.Reflection;
using System.Runtime.InteropServices;
using Velledex.Dragon.IO.Interface;

namespace Velledex.Dragon.IO
{
  public class AssemblyCustomAttributes : IAssemblyCustomAttributes
  {
    public string Name
    {
      get;
      private set;
    }

    public string Guid
    {
      get;
      private set;
    }

    public string Version
    {
      get;
      private set;
    }

    /// <summary>
    /// Each property stays null when the provider is null or carries no matching attribute.
    /// Inherited attributes are not read.
    /// </summary>
    public AssemblyCustomAttributes(ICustomAttributeProvider assembly)
    {
      if (assembly == null)
        return;

      //  The version number is stored in the assembly name rather than as a custom attribute.
      var loadedAssembly = assembly as Assembly;
      if (loadedAssembly != null && loadedAssembly.GetName().Version != null)
        Version = loadedAssembly.GetName().Version.ToString();

      var attributes = assembly.GetCustomAttributes(typeof(System.Attribute), false);

      if (attributes == null)
        return;

      // Matching is by exact type, so a subclass of one of these attributes is ignored. When an
      // attribute repeats, the last one wins.
      foreach (var attribute in attributes)
      {
        //  Retrieve the app name.  This is specified using the 'Assembly Product' option within the visual studio project settings window.
        if (attribute.GetType() == typeof(AssemblyProductAttribute))
          Name = ((AssemblyProductAttribute) attribute).Product;

        //  Retrieve the version number of the assembly.   This is specified using the 'Assembly Version' option within the visual studio project settings window.
        if (attribute.GetType() == typeof(AssemblyVersionAttribute))
          Version = ((AssemblyVersionAttribute) attribute).Version;

        //  Retrieve the assembly GUID.  This is specified using the 'Assembly GUID' option within the visual studio project settings window.
        if (attribute.GetType() != typeof(GuidAttribute))
          continue;

        Guid = ((GuidAttribute) attribute).Value;
      }
    }
  }
}
