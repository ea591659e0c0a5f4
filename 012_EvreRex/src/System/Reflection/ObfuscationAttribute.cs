//===============================================================================================================
// System.Reflection.ObfuscationAttribute
//===============================================================================================================
// To edit, or save as, this file use UTF-8 file encoding with BOM.

using System;
using System.Runtime.InteropServices;

namespace System.Reflection
{
	/// <summary>
	/// May be placed several times on the same class, member, enum, interface or delegate. Derived
	/// types do not inherit it.
	/// </summary>
	[ComVisible(true)]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	// This attribute is not supported on Windows Embedded CE. It is included just
	// to compile in Windows Embedded CE, but it won't cause obfuscation.
	internal sealed class ObfuscationAttribute : Attribute
	{
		private bool m_applyToMembers;
		private bool m_exclude;
		private string m_feature;
		private bool m_stripAfterObfuscation;

		public ObfuscationAttribute()
		{
			m_applyToMembers = true;
			m_exclude = true;
			m_feature = "all";
			m_stripAfterObfuscation = true;
		}

		public bool ApplyToMembers
		{
			get
			{
				return m_applyToMembers;
			}
			set
			{
				m_applyToMembers = value;
			}
		}

		public bool Exclude
		{
			get
			{
				return m_exclude;
			}
			set
			{
				m_exclude = value;
			}
		}

		public string Feature
		{
			get
			{
				return m_feature;
			}
			set
			{
				m_feature = value;
			}
		}

		public bool StripAfterObfuscation
		{
			get
			{
				return m_stripAfterObfuscation;
			}
			set
			{
				m_stripAfterObfuscation = value;
			}
		}
	}
}
