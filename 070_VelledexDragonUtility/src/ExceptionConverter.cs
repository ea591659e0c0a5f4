/*
 * Serializes exceptions to JSON and back by capturing their type identity and raw field values
 * rather than their public properties. Writing builds an ExceptionInfo holding the assembly and
 * type names, plus a name-to-string map of non-public instance fields gathered across the
 * inheritance chain, with each value serialized separately by Serializer. Reading loads that
 * object, resolves the type through the serializer's binder (or through AssemblyEx when the binder
 * throws FileNotFoundException), creates an instance and writes the stored fields back by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velledex.Dragon.Utility
{
    public class ExceptionConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            if (!(value is Exception))
                throw new JsonSerializationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Unexpected value when converting date. Expected Exception, got {0}.",
                        value.GetType().Name));

            var exception = (Exception)value;

            // The exception is replaced by its ExceptionInfo, so the JSON holds AssemblyName,
            // TypeName and Fields instead of the exception's properties.
            serializer.Serialize(writer, convertToInfo(exception));
        }

        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var exceptionJson = JObject.Load(reader);
            var jsonReader = exceptionJson.CreateReader();
            var exceptionInfo = serializer.Deserialize<ExceptionInfo>(jsonReader);

            return convertToException(serializer, exceptionInfo);
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches Exception and every derived type, so one converter handles all exceptions.
            return typeof(Exception).IsAssignableFrom(objectType);
        }

        public override bool CanWrite { get { return true; } }

        private ExceptionInfo convertToInfo(Exception exception)
        {
            var info = new ExceptionInfo();

            var exceptionType = exception.GetType();

            info.AssemblyName = exceptionType.Assembly.FullName;
            info.TypeName = exceptionType.FullName;

            var fieldInfos = getFieldInfosIncludingBaseClasses(exception.GetType(),
                BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var fieldInfo in fieldInfos)
            {
                var fieldValue = fieldInfo.GetValue(exception);
                // Skips null values, fields whose types are not public, and native pointer fields.
                // Dictionary.Add throws ArgumentException if two classes in the chain declare a
                // field with the same name.
                if(fieldValue != null && fieldInfo.FieldType.IsPublic && fieldInfo.FieldType != typeof(System.IntPtr) && fieldInfo.FieldType != typeof(System.UIntPtr))
                    info.Fields.Add(fieldInfo.Name, Serializer.Serialize(fieldValue));
            }

            return info;
        }

        private Exception convertToException(JsonSerializer serializer, ExceptionInfo exceptionInfo)
        {
            var exceptionType = defineType(serializer, exceptionInfo);

            // The resolved type needs a public parameterless constructor; otherwise Activator
            // throws.
            var exception = (Exception)Activator.CreateInstance(exceptionType);

            var fieldInfos = getFieldInfosIncludingBaseClasses(exception.GetType(),
                BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var fieldInfo  in fieldInfos)
            {
                string serializedFieldData;
                // Fields absent from the JSON, such as those skipped when writing, keep the values
                // the constructor gave them.
                if (exceptionInfo.Fields.TryGetValue(fieldInfo.Name, out serializedFieldData))
                {
                    fieldInfo.SetValue(exception, Serializer.Deserialize(serializedFieldData, fieldInfo.FieldType));
                }
            }

            return exception;
        }

        private static IEnumerable<FieldInfo> getFieldInfosIncludingBaseClasses(
            Type type, BindingFlags bindingFlags)
        {
            // With NonPublic, GetFields returns the type's own private fields but not the private
            // fields of base classes, hence the walk up the chain.
            FieldInfo[] fieldInfos = type.GetFields(bindingFlags);

            //return all info if we have no base type
            if(type.BaseType == typeof(Object))
                return fieldInfos;

            //list for collecting all results
            var fieldInfoList = new List<FieldInfo>(fieldInfos);

            //otherwise walk the inheritance tree from bottom to top
            while (type.BaseType != typeof (Object))
            {
                // For exception types, the walk ends after Exception itself is processed, because
                // its base is Object.
                type = type.BaseType;
                fieldInfos = type.GetFields(bindingFlags);

                //filter out field infos that have already been added to the list (same DeclaringType and Name)
                for (var i = 0; i < fieldInfos.Length; i++)
                {
                    var found = false;

                    for (var n = 0; n < fieldInfoList.Count; n++)
                    {
                        // Inherited protected or internal fields already came back from the
                        // derived type's query; matching on DeclaringType and Name keeps them from
                        // being added twice.
                        var alreadyInList = ((fieldInfoList[n].DeclaringType == fieldInfos[i].DeclaringType) && (fieldInfoList[n].Name == fieldInfos[i].Name));
                        if (alreadyInList)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found == false)
                    {
                        fieldInfoList.Add(fieldInfos[i]);
                    }
                }
            }

            return fieldInfoList;
        }

        private static Type defineType(JsonSerializer serializer, ExceptionInfo exceptionInfo)
        {
            Type type;

            try
            {
                // The binder is tried first. A FileNotFoundException falls back to a GAC lookup
                // through AssemblyEx, and any other failure is wrapped in a
                // JsonSerializationException.
                type = serializer.Binder.BindToType(exceptionInfo.AssemblyName, exceptionInfo.TypeName);
            }
            catch (FileNotFoundException)
            {
                type = AssemblyEx.TryGetTypeFromAssembly(exceptionInfo.AssemblyName, exceptionInfo.TypeName);
            }
            catch (Exception e)
            {
                throw new JsonSerializationException(
                    string.Format(CultureInfo.InvariantCulture, "Error resolving type specified in JSON '{0}'.",
                                  exceptionInfo.TypeName), e);
            }

            // TryGetTypeFromAssembly returns null instead of throwing, so this check also covers a
            // failed fallback.
            if (type == null)
            {
                throw new JsonSerializationException(
                    string.Format(CultureInfo.InvariantCulture, "Type specified in JSON '{0}' was not resolved.",
                                  exceptionInfo.TypeName));
            }

            return type;
        }

        #region Nested type: ExceptionInfo

        /// <summary>
        /// Transport shape of a serialized exception; Fields maps each field name to its separately
        /// serialized value.
        /// </summary>
        class ExceptionInfo
        {
            public ExceptionInfo()
            {
                Fields = new Dictionary<string, string>();
            }

            public string AssemblyName { get; set; }

            public string TypeName { get; set; }

            public Dictionary<string, string> Fields { get; set; }
        }

        #endregion
    }
}
