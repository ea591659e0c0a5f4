namespace Velledex.Dragon
{
   public static class AssemblyAttribute
   {
      /// <summary>
      /// This is usually retreived from a .snk file. Validation placed here to make sure all assemblies were not modified for versioning.
      /// </summary>
      public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

      /// <summary>
      /// Company Name and Copyright are used by Windows to caption and manage assemblies within the GAC (C:\Windows\Assembly). 
      /// Historically these should match for consistency (Visual Studio defaults).
      /// </summary>
      public const string AssemblyCompany = "Velledex";

      /// <summary>
      /// Product name should tell people exactly what this assembly is.
      /// It is also what shows up in Uninstall Software.
      /// Historically this string, plus the AssemblyVersion is used to guarantee uniqueness with the GAC.
      /// </summary>
      public const string AssemblyProduct = "Dragon_InPlantMain_Release_1.10.20177.1";

      /// <summary>
      /// Copyright property goes here.
      /// </summary>
      public const string AssemblyCopyright = "Velledex © 2020";

      public const string AssemblyTrademark = "Velledex";

      /// <summary>
      /// Culture is typically blank unless you are building satellite assemblies (international).
      /// </summary>
      public const string AssemblyCulture = "";

      /// <summary>
      /// AssemblyVersion should match the nuspec version 1.0.0.0.
      /// For cms packages this version can be semantic and match the product version.
      /// For assemblies the first three digits of the version usually represent your
      /// public API and are updated with the semantic version rules:
      /// http://semver.org
      /// </summary>
      public const string AssemblyVersion = "1.0.0.0";
      /// <summary>
      /// AssemblyFileVersion is the build version.
      /// Increment this build after build (TFS provides this).
      /// End result is we can uniquely identify an assembly from a build.
      /// </summary>
      public const string AssemblyFileVersion = "1.10.20177.1";
      /// <summary>
      /// The .SNK file used with Microsoft's Strong Name binding.
      /// </summary>
      public const string StrongNameKeyFile = "Velledex.snk";

      /// <summary>
      /// The informational version reuses the product string, so both always show the same text.
      /// </summary>
      public const string AssemblyInformationalVersion = AssemblyProduct;

   }
}
