/*
 * Returns the DescriptionAttribute text of an enum member, or null when there is none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Velledex.InPlant.Application.Fred.Common.Helpers
{
    public static class EnumDescriptor
    {
        /// <summary>
        /// Gets the description
        /// </summary>
        /// <param name="value">The value<see cref="Enum"/></param>
        /// <returns>The <see cref="string"/></returns>
        public static string GetDescription(this Enum value)
        {
            // A null value throws here.
            var type = value.GetType();
            // GetName gives null for a value that is not a defined member, such as (SomeEnum)99 or
            // a combined flags value, which ends in the null return.
            var name = Enum.GetName(type, value);
            if (name != null)
            {
                var field = type.GetField(name);
                if (field != null)
                {
                    if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attr)
                    {
                        return attr.Description;
                    }
                }
            }

            return null;
        }
    }
}
