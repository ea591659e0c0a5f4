/*
 * Attribute allowed on assemblies, types, members, parameters and delegates, repeatable on one
 * target and not inherited. It holds four settable values: ApplyToMembers, Exclude, Feature and a
 * strip flag.
 */
namespace System.Reflection
{
	[
	AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class |
	   AttributeTargets.Struct | AttributeTargets.Enum |
	   AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field |
	   AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter |
	   AttributeTargets.Delegate, AllowMultiple = true, Inherited = false),
	Runtime.InteropServices.ComVisible(true)
	]
	internal sealed class ObfuscationAttribute : Attribute
	{
		/// <summary>
		/// A new instance starts with ApplyToMembers, Exclude and the strip flag all true and
		/// Feature set to "all"; callers change them through named arguments in the attribute
		/// usage.
		/// </summary>
		public ObfuscationAttribute()
		{
			m_applyToMembers = true;
			m_exclude        = true;
			m_feature        = "all";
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

		private bool m_applyToMembers;
		private bool m_exclude;
		private string m_feature;
		private bool m_stripAfterObfuscation;
	} // class ObfuscationAttribute
} // namespace System.Reflection
