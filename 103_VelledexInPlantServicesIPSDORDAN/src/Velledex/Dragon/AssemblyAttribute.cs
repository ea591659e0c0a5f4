namespace Velledex.Dragon
{
    using System;

    /// <Summary>
    /// Provides information for an assembly:its name
    /// e version,discriptive information about it, and so forth
    /// </Summary>

    public static class AssemblyAttribute
    {
        /// <summary>
        /// PublicKey attribute
        /// </summary>
        public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        /// <summary>
        /// String value that indicates a companyname corresponding to an assembly for example "Velledex"
        /// </summary>
        public const string AssemblyCompany = "Velledex";

        /// <summary>
        /// String value that indicates a Product name corresponding to an assembly for example:"Velledex Soliton"
        /// </summary>
        public const string AssemblyProduct = "Dragon_InPlantMain_Release_1.10.20177.1";

        /// <summary>
        /// String value that indicates a copyright corresponding to an assembly for example:"Velledex 2019
        /// </summary>
        public const string AssemblyCopyright = "Velledex © 2020";

        ///<summary>
        ///Trademark String-trademark corresponding to an assembly
        /// yet to be finalised hence velledex trademark is given fo all
        /// </summary>
        public const string AssemblyTrademark = "Velledex";

        /// <summary>
        /// Cultural information about an assembly
        /// </summary>
        public const string AssemblyCulture = "";

        /// <summary>
        /// Information about an assembly's verions,which consists of four components:
        /// Major Version
        /// Minor Version
        /// Build Number
        /// Revision
        /// </summary>
        public const string AssemblyVersion = "1.0.0.0";

        ///<summary>
        ///This is the version number for releases.NOTE: Time (revision segment) being used for the file version not to show same version all the time.
        ///For releases this will need to be hard coded.only version  number for release works for release
        /// </summary>
        public const string AssemblyFileVersion = "1.10.20177.1";

        ///<summary>
        ///String name of file containing strong name key.
        /// </summary>
        public const string StrongNameKeyFile = "Velledex.snk";

        ///<summary>
        ///String value that indicates information version property of a file.
        /// </summary>
        public const string AssemblyInformationalVersion = "Dragon_InPlantMain_Release_1.10.20177.1";
    }

}
