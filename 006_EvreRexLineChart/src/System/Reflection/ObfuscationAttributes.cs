using System;

namespace System.Reflection
{
    // Summary:
    //     Contains the arguments that were used when the System.Reflection.ObfuscateAssemblyAttribute
    //     was applied to an assembly.
    [global::System.Runtime.InteropServices.ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    sealed class ObfuscateAssemblyAttribute : Attribute
    {
        /// <summary>
        /// The tool reads this flag; the class only stores it and has no behaviour of its own.
        /// </summary>
        private bool m_assemblyIsPrivate;
        private bool m_stripAfterObfuscation;

        // Summary:
        //     Initializes a new instance of the System.Reflection.ObfuscateAssemblyAttribute
        //     class.
        public ObfuscateAssemblyAttribute(bool assemblyIsPrivate)
        {
            m_assemblyIsPrivate = assemblyIsPrivate;
            // This constructor always strips the attribute; only the property setter can turn that
            // off.
            m_stripAfterObfuscation = true;
        }

        // Summary:
        //     Gets whether to treat the assembly as private since it will not be used by
        //     other assemblies. The obfuscation tool usually is more aggressive with obfuscation
        //     of types and members whose name only matters within the current assembly.
        //
        // Returns:
        //     true if the assembly is private; otherwise, false to treat the assembly as
        //     public.
        public bool AssemblyIsPrivate
        {
            get
            {
                return m_assemblyIsPrivate;
            }
        }

        // Summary:
        //     Gets or sets whether to strip this ObfuscateAssemblyAttribute after obfuscation
        //     is complete.
        //
        // Returns:
        //     true if this attribute should be stripped after obfuscation; otherwise, false
        //     to leave the attribute in the metadata.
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
    /// <summary>
    /// Unlike the assembly-level attribute, this one can be applied many times to one target, each
    /// time with a different Feature.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(true), AttributeUsage(
        AttributeTargets.Assembly |
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Enum |
        AttributeTargets.Method |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Interface |
        AttributeTargets.Parameter |
        AttributeTargets.Delegate,
        AllowMultiple = true, Inherited = false)]
    sealed class ObfuscationAttribute : Attribute
    {
        private bool m_applyToMembers;
        private bool m_exclude;
        private string m_feature;
        private bool m_stripAfterObfuscation;

        /// <summary>
        /// The defaults are: apply to members, exclude from processing, feature "all", and strip
        /// afterwards.
        /// </summary>
        public ObfuscationAttribute()
        {
            m_applyToMembers = true;
            m_exclude = true;
            m_feature = "all";
            m_stripAfterObfuscation = true;
        }

        // Summary:
        //     Gets or sets whether the obfuscation tool should treat the current type, member,
        //     module, or assembly as if it had a System.Reflection.ObfuscationAttribute
        //     attribute applied to it.
        //
        // Returns:
        //     True if System.Reflection.ObfuscationAttribute is applied to members, otherwise
        //     false.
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
        //
        // Summary:
        //     Gets or sets whether to exclude a type, member, module, or assembly when the
        //     obfuscation tool runs.
        //
        // Returns:
        //     True if the current type, method, or assembly should be excluded by the obfuscation
        //     tool. Otherwise, false. The default is true.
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
        //
        // Summary:
        //     Gets or sets a string value that the obfuscation tool recognizes. The obfuscation
        //     tool determines which processing to perform.
        //
        // Returns:
        //     A string containing the ObfuscationAttribute.Feature name. The default is "all".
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
        //
        // Summary:
        //     Gets or sets whether the obfuscation tool should remove the current ObfuscationAttribute
        //     after processing instead of applying it to the code.
        //
        // Returns:
        //     True if the attribute should be removed; otherwise false.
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
