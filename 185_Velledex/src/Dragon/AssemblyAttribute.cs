namespace Velledex.Dragon {
    /// <summary>
    /// Being static with only const members, it holds no state and is never instantiated. Each
    /// value is inlined at compile time into whatever uses it, so changing one needs a rebuild of
    /// every user.
    /// </summary>
    public static class AssemblyAttribute
    {
        /// <summary>
        /// A verbatim hex string; as a constant it can be concatenated into other attribute
        /// arguments.
        /// </summary>
        public const string PublicKey = @"002400000480000094000000060200000024000052534131000400000100010063EC6F560D67E0DE2152486D9BA3FEA26AFDF2BF15A9F7CC9667B6AC7FE347F970B0F7BFF03BC3FFDEADCC885E3F144276A4E662C8EE82730FAAC129C809D58C73844B1A06C3F942ABC6C6AB67D8307194A02B756C3BD7BB7E180D84C1D2C243FA51C47C070AFBF7F622202D82A88798E782FB2515490C00ABBBDE8BF393A1DC";
#region 版权及商标
        /// <summary>
        /// 公司名称
        /// </summary>
        public const string AssemblyCompany = @"Velledex";
		/// <summary>
        /// 产品名称
        /// </summary>
		public const string AssemblyProduct = @"Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
		/// <summary>
        /// 版权所有
        /// </summary>
		public const string AssemblyCopyright = @"Velledex © 2020";
        /// <summary>
        /// 商标
        /// </summary>
        public const string AssemblyTrademark = @"Velledex";
 		/// <summary>
        /// 语言信息
        /// </summary>
        public const string AssemblyCulture = @"";
        #endregion

		/// <summary>
        /// 程序集版本
        /// </summary>
		public const string AssemblyVersion = @"1.0.0.0";
		/// <summary>
        /// 程序集文件版本
        /// </summary>
		public const string AssemblyFileVersion = @"1.10.20177.1";

        #region SIGN
        /// <summary>
        /// 强名称密钥文件
        /// </summary>
        public const string StrongNameKeyFile = @"Velledex.snk";
        /// <summary>
        /// SCM信息
        /// </summary>
        public const string AssemblyInformationalVersion = @"Dragon_PlatcommBusinessLogic_Release_1.10.20177.1";
        #endregion
	}
}
