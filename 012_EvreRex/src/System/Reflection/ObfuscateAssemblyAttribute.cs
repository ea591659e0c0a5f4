//===============================================================================================================
// System.Reflection.ObfuscateAssemblyAttribute
//===============================================================================================================
// To edit, or save as, this file use UTF-8 file encoding with BOM.

using System;
using System.Runtime.InteropServices;

namespace System.Reflection
{
	/// <summary>
	/// AttributeUsage allows this only on an assembly, at most once, and it is not inherited.
	/// </summary>
	[ComVisible(true)]
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
	// This attribute is not supported on Windows Embedded CE. It is included just
	// to compile in Windows Embedded CE, but it won't cause obfuscation.
	internal sealed class ObfuscateAssemblyAttribute : Attribute
	{
		private bool m_assemblyIsPrivate;
		private bool m_stripAfterObfuscation;

		public ObfuscateAssemblyAttribute(bool assemblyIsPrivate)
		{
			m_assemblyIsPrivate = assemblyIsPrivate;
			m_stripAfterObfuscation = true;
		}

		public bool AssemblyIsPrivate
		{
			get
			{
				return m_assemblyIsPrivate;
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
