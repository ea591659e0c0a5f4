using System;
using System.Runtime.InteropServices;

namespace System.Reflection
{
    //
    // Summary:
    //     Instructs an obfuscation tool how to treat the assembly.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    [ComVisible(true)]
    internal sealed class ObfuscateAssemblyAttribute : Attribute
    {
        /// <summary>
        /// Set only through the constructor because AssemblyIsPrivate has no setter, so it must be
        /// passed positionally in the attribute declaration.
        /// </summary>
        private bool m_assemblyIsPrivate;

        private bool m_stripAfterObfuscation;

        //
        // Summary:
        //     Initializes a new instance of the System.Reflection.ObfuscateAssemblyAttribute
        //     class, specifying whether the assembly is private.
        //
        // Parameters:
        //   assemblyIsPrivate:
        //     true if the assembly is used only within the application; otherwise false.
        public ObfuscateAssemblyAttribute(bool assemblyIsPrivate)
        {
            // AttributeUsage allows one instance per assembly, so this single flag governs how the
            // tool treats the whole assembly.
            m_assemblyIsPrivate = assemblyIsPrivate;
            m_stripAfterObfuscation = true;
        }

        //
        // Summary:
        //     Gets a Boolean value indicating whether the assembly is private.
        //
        //
        // Returns:
        //     true if the assembly is private; otherwise, false.
        public bool AssemblyIsPrivate
        {
            get
            {
                return m_assemblyIsPrivate;
            }
        }

        //
        // Summary:
        //     Gets or sets a Boolean value indicating whether the attribute and any metadata
        //     that results from the attribute should be removed from an assembly after obfuscation.
        //
        //
        // Returns:
        //     true if the System.Reflection.ObfuscateAssemblyAttribute attribute and any metadata
        //     that results from it should be removed from an assembly after obfuscation; otherwise,
        //     false. The default is true.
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
