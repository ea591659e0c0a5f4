using System;
using System.Runtime.InteropServices;

namespace System.Reflection
{
    //
    // Summary:
    //     Instructs an obfuscation tool to take the specified actions.
    [AttributeUsage(AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    [ComVisible(true)]
    internal sealed class ObfuscationAttribute : Attribute
    {
        /// <summary>
        /// The fields start with the defaults set in the constructor and can be changed through
        /// named arguments on the attribute.
        /// </summary>
        private bool m_applyToMembers;

        private bool m_exclude;

        private string m_feature;

        private bool m_stripAfterObfuscation;
        //
        // Summary:
        //     Initializes a new instance of the System.Reflection.ObfuscationAttribute class.
        public ObfuscationAttribute()
        {
            m_applyToMembers = true;
            m_exclude = true;
            // "all" is the value the Feature summary names as enabling every defined feature.
            m_feature = "all";
            // When true, the tool strips this attribute and the metadata it produced, so nothing
            // in the shipped assembly reads it at run time.
            m_stripAfterObfuscation = true;
        }

        //
        // Summary:
        //     Gets or sets a Boolean value indicating whether the System.Reflection.ObfuscationAttribute
        //     should be applied to the type's members. If this value is false, type-level
        //     settings will not be automatically applied to members.
        //
        // Returns:
        //     true if System.Reflection.ObfuscationAttribute should be applied to the type
        //     members; otherwise, false. The default is true.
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
        //     Gets or sets a Boolean value indicating whether obfuscation should be not be
        //     performed.
        //
        // Returns:
        //     true if the element is to be excluded from obfuscation; otherwise, false.
        //     The default is true.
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
        //     Gets or sets the nonstandard feature that should be interpreted by the obfuscation
        //     tool.
        //
        // Returns:
        //     The name of the feature to be processed by the obfuscation tool.The default
        //     value is "all", which enables all the defined obfuscation features. Case insensitive.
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
        //     Gets or sets a Boolean value indicating whether the attribute and any metadata
        //     that is applied as a result of this attribute should be stripped from an assembly
        //     after obfuscation is finished.
        //
        // Returns:
        //     true if the System.Reflection.ObfuscationAttribute attribute and any metadata
        //     that results from this attribute should be removed from an assembly after obfuscation;
        //     otherwise, false. The default is true.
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
