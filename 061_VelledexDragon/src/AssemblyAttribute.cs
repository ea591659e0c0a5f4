//--------------------------------------------------------------------------------+
//
//  Description: Versions of this product are numbered like YY.DDD.R for Release 
//               builds(e.g. 11.005.0).YY is the year of the last update to this
//               file, DDD represents the number of days into the year of the last
//               update, R is the revision number for that day.
//               ## Development builds have a trailing build increment number (e.g.
//               11.007.0.1). This indicates a build of the source that occurred at
//               increment 1 subsequent to the last release made that day.
//
//--------------------------------------------------------------------------------+
using System;
using System.Reflection;

namespace Velledex.Dragon
{
    //------------------------------------------------------------------------
    /// <summary>
    /// Assembly-wide attribute values.
    /// </summary>
    //------------------------------------------------------------------------
	public static class AssemblyAttribute
	{
        //------------------------------------------------------------------------
        /// <summary>
        /// Note: PublicKeyToken of Velledex.Dragon.Services.Foundation
        ///                          Velledex.Dragon.Services.Communication
        ///                          Velledex.Dragon.Services.Sessions
        ///                          Velledex.Dragon.Services.Logging
        ///                          Velledex.Dragon.Services.DataManagement
        ///                          Velledex.Dragon.Services.AssetOptimization
        ///                          Velledex.Dragon.Services.AssetManagement
        ///                          Velledex.Dragon.Services.Applications
        ///                          Velledex.Dragon.Services.DeviceManagement
        ///                          Velledex.Dragon.Services.DigitalCertificates
        ///                          Velledex.Dragon.FileData
        ///                          Velledex.Dragon.FileData.Common
        ///                          Velledex.Dragon.FileData.Diagram
        ///                          Velledex.Dragon.FileData.FF
        ///                          Velledex.Dragon.FileData.SPS
        ///                          Velledex.Dragon.FileData.Thumbnail
        ///                          Velledex.Dragon.FileData.Trend
        /// = 0184527560f32cd3
        /// </summary>
		public const string PublicKey = @"002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";

        //------------------------------------------------------------------------
        /// <summary>
        /// Company name: Velledex.
        /// </summary>
        //------------------------------------------------------------------------
        public const string AssemblyCompany = @"Velledex";

        //------------------------------------------------------------------------
        /// <summary>
        /// Product name.
        /// </summary>
        //------------------------------------------------------------------------
        public const string AssemblyProduct = @"Dragon_Common_Release_1.10.20177.1";

        //------------------------------------------------------------------------
        /// <summary>
        /// Copyright.
        /// </summary>
        //------------------------------------------------------------------------
        public const string AssemblyCopyright = @"Velledex © 2020";

        //------------------------------------------------------------------------
        /// <summary>
        /// AssemblyTrademark.
        /// </summary>
        //------------------------------------------------------------------------
        public const string AssemblyTrademark = @"Velledex";

        //------------------------------------------------------------------------
        /// <summary>
        /// AssemblyCulture.
        /// </summary>
        //------------------------------------------------------------------------
        public const string AssemblyCulture = @"";

        //------------------------------------------------------------------------
        /// <summary>
        /// Assembly Version.
        /// </summary>
        //------------------------------------------------------------------------
        public const string AssemblyVersion = @"1.0.0.0";

        //------------------------------------------------------------------------
        /// <summary>
        /// File Version.
        /// </summary>
        //------------------------------------------------------------------------
        public const string AssemblyFileVersion = @"1.10.20177.1";

        //------------------------------------------------------------------------
        /// <summary>
        /// Key File <see cref="AssemblyKeyFileAttribute"/>.
        /// </summary>
        //------------------------------------------------------------------------
        public const string StrongNameKeyFile = @"Velledex.snk";

        //------------------------------------------------------------------------
        /// <summary>
        /// Product Version.
        /// </summary>
        //------------------------------------------------------------------------
        public const string AssemblyInformationalVersion = @"Dragon_Common_Release_1.10.20177.1";       
	}    
}
