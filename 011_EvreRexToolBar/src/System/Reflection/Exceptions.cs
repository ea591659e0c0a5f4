/*
 * Declares two internal attribute types in the System.Reflection namespace whose instances only
 * hold the values given by their constructors and named arguments. The first may appear once per
 * assembly and carries a read-only flag plus a settable one. The second may be repeated on most
 * kinds of declaration and holds three flags and a feature string. Neither type reads or acts on
 * these values.
 */
using System;

namespace System.Reflection
{
	/// <summary>
	/// Whether to rename the assembly while obfuscating  
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly , 
		Inherited = false , AllowMultiple = false)]
	[System.Runtime.InteropServices.ComVisible(true)]
	internal sealed class ObfuscateAssemblyAttribute : Attribute
	{
		private bool m_assemblyIsPrivate;
		private bool m_stripAfterObfuscation;

		public ObfuscateAssemblyAttribute (bool assemblyIsPrivate)
		{
			// The private-assembly flag is fixed at construction; the other flag starts true and
			// can be changed only through a named argument.
			this.m_assemblyIsPrivate = assemblyIsPrivate;
			this.m_stripAfterObfuscation = true;
		}

		public bool AssemblyIsPrivate
		{
			get
			{
				return this.m_assemblyIsPrivate;
			}
		}
		public bool StripAfterObfuscation
		{
			get
			{
				return this.m_stripAfterObfuscation;
			}
			set
			{
				this.m_stripAfterObfuscation = value;
			}
		}
	}

	/// <summary>
	/// local Obfuscation attribute - not implementing dontRename as we use it only for classes
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | 
		AttributeTargets.Struct | AttributeTargets.Enum | 
		AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | 
		AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter |
		AttributeTargets.Delegate, Inherited = false, AllowMultiple = true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	internal sealed class ObfuscationAttribute : Attribute
	{
		private bool m_applyToMembers;
		private bool m_exclude;
		private string m_feature;
		private bool m_stripAfterObfuscation;

		public ObfuscationAttribute()
		{
			// A bare use of this attribute carries these defaults: both member and exclude flags
			// true, feature "all", and the last flag true.
			this.m_applyToMembers = true;
			this.m_exclude = true;
			this.m_feature = "all";
			this.m_stripAfterObfuscation = true;
		}

		public bool ApplyToMembers
		{
			get
			{
				return this.m_applyToMembers;
			}
			set
			{
				this.m_applyToMembers = value;
			}
		}
		public bool Exclude
		{
			get
			{
				return this.m_exclude;
			}
			set
			{
				this.m_exclude = value;
			}
		}
		public string Feature
		{
			get
			{
				return this.m_feature;
			}
			set
			{
				this.m_feature = value;
			}
		}
		public bool StripAfterObfuscation
		{
			get
			{
				return this.m_stripAfterObfuscation;
			}
			set
			{
				this.m_stripAfterObfuscation = value;
			}
		}
	}
}
