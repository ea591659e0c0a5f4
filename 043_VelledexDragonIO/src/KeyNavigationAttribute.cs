/*
 * Attribute for fields only, used at most once per field and not inherited, carrying two string
 * properties.
 */
namespace Velledex.Dragon.IO
{
    using System;

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class KeyNavigationAttribute : Attribute
    {
        public string AttrA { get; set; }
        public string NodeA { get; set; }
    }
}
