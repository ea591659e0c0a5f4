namespace System.Reflection
{
	using System;

	/// <summary>
	/// Marks an assembly for obfuscation.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly,AllowMultiple=false, Inherited= false)]
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	sealed class ObfuscateAssemblyAttribute : Attribute
	{
		/// <summary>
		/// AllowMultiple=false limits an assembly to one instance of this attribute.
		/// </summary>
		bool m_assemblyIsPrivate;
		bool m_stripAfterObfuscation;

		/// <summary>
		/// Indicates that the assembly does not need a public key.
		/// </summary>
		public ObfuscateAssemblyAttribute(bool assemblyIsPrivate)
		{
			// Only the constructor sets this, and the property has no setter, so the value is
			// fixed once the attribute is applied.
			m_assemblyIsPrivate = assemblyIsPrivate;
			// Starts true. A named argument where the attribute is applied can still set it false,
			// because this property has a setter.
			m_stripAfterObfuscation = true;
		}
       
		/// <summary>
		/// Indicates whether the assembly is private.
		/// </summary>
		public bool AssemblyIsPrivate
		{
			get { return m_assemblyIsPrivate; }
		}

		
		/// <summary>Indicates that obfuscation attributes (Obfuscate attributes) should be removed after obfuscation.
		///  </summary>
		public bool StripAfterObfuscation
		{
			get{ return m_stripAfterObfuscation;}
			set{ m_stripAfterObfuscation=value;}
		}
	}
    
	/// <summary>
	/// Gives fine grained control over what gets obfuscated.
    /// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | 
	AttributeTargets.Struct | AttributeTargets.Enum| AttributeTargets.Method| 
	AttributeTargets.Property| AttributeTargets.Field| AttributeTargets.Event| AttributeTargets.Interface| 
	AttributeTargets.Parameter| AttributeTargets.Delegate, AllowMultiple=true, Inherited= false)]
	[System.Runtime.InteropServices.ComVisibleAttribute(true)]
	sealed class ObfuscationAttribute : Attribute
	{
		/// <summary>
		/// AllowMultiple=true lets one target carry several instances, for example one per Feature
		/// value.
		/// </summary>
		private bool m_applyToMembers;
		private bool m_exclude;
		private string m_feature;
		private bool m_stripAfterObfuscation;

		/// <summary>
		/// Create a new instance of the ObfuscationAttribute with the settings:
		/// Exclude = true, StripAfterObfuscation = true, Feature = all, ApplyToMembers = true.
		/// </summary>
		public ObfuscationAttribute()
		{
			// With these defaults, a bare attribute on a type also covers every member of that
			// type.
			m_applyToMembers =true;
			m_exclude=true;
			m_feature = "all";
			m_stripAfterObfuscation=true;
		}

		/// <summary>
		/// Indicates whether the attribute applies to all of the members of a given type.
		/// </summary>
		public bool ApplyToMembers
		{
			get{ return m_applyToMembers;}
			set{ m_applyToMembers=value;}
		}

		/// <summary>
		/// Indicates whether the item is excluded from obfuscation.
		/// </summary>
		public bool Exclude
		{
			get{ return m_exclude;}
			set{ m_exclude=value;}
		}

		/// <summary>
		/// The obfuscation feature the attribute applies to, like "Rename" or "String Encryption".
		/// </summary>
		public string Feature
		{
			get{ return m_feature;}
			set{ m_feature=value;}
		}

		
		/// <summary>Indicates that the Obfuscation attributes should be removed after obfuscation.</summary>
		public bool StripAfterObfuscation
		{
			get{ return m_stripAfterObfuscation;}
			set{ m_stripAfterObfuscation=value;}
		}
	}
}
