/*
 * Assembly-only attribute, allowed once per assembly and not inherited. It holds a flag fixed by
 * its constructor and a settable strip flag.
 */
namespace System.Reflection
{
	[
	AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false),
	Runtime.InteropServices.ComVisible(true)
	]
	internal sealed class ObfuscateAssemblyAttribute : Attribute
	{
		public ObfuscateAssemblyAttribute(bool assemblyIsPrivate)
		{
			m_assemblyIsPrivate = assemblyIsPrivate;
			// The strip flag starts true; only the property setter can clear it.
			m_stripAfterObfuscation = true;
		}

		public bool AssemblyIsPrivate { get { return m_assemblyIsPrivate; } }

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
		private bool m_assemblyIsPrivate;
		private bool m_stripAfterObfuscation;
	} // class ObfuscateAssemblyAttribute
} // namespace System.Reflection
