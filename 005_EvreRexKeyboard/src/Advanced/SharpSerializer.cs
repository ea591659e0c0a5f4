using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using EvreRex.Keyboard.Advanced.Serializing;

namespace EvreRex.Keyboard.Advanced.Serializing
{
    /// <summary>
    /// Turns types into the names stored in a file and back.
    /// </summary>
    public interface ITypeNameConverter
    {
        string ConvertToTypeName(System.Type type);
        System.Type ConvertToType(string typeName);
    }
}

namespace EvreRex.Keyboard
{
    /// <summary>
    /// Leaves a property out of the stored keyboard layout.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExcludeFromSerializationAttribute : Attribute
    {
    }

    /// <summary>
    /// SizeOptimized stores each type name once and refers to it by number afterwards.
    /// </summary>
    public enum BinarySerializationMode
    {
        SizeOptimized
    }

    public class AdvancedSharpSerializerSettings
    {
        /// <summary>
        /// When set, names the types in the file; otherwise the assembly-qualified name is used,
        /// shortened as the Include settings say.
        /// </summary>
        public ITypeNameConverter TypeNameConverter { get; set; }
    }

    public abstract class SharpSerializerSettings
    {
        private readonly AdvancedSharpSerializerSettings m_AdvancedSettings = new AdvancedSharpSerializerSettings();

        protected SharpSerializerSettings()
        {
            IncludeAssemblyVersionInTypeName = true;
            IncludeCultureInTypeName = true;
            IncludePublicKeyTokenInTypeName = true;
        }

        public AdvancedSharpSerializerSettings AdvancedSettings
        {
            get { return m_AdvancedSettings; }
        }

        public bool IncludeAssemblyVersionInTypeName { get; set; }
        public bool IncludeCultureInTypeName { get; set; }
        public bool IncludePublicKeyTokenInTypeName { get; set; }
    }

    public class SharpSerializerXmlSettings : SharpSerializerSettings
    {
    }

    public class SharpSerializerBinarySettings : SharpSerializerSettings
    {
        public SharpSerializerBinarySettings()
        {
        }

        public SharpSerializerBinarySettings(BinarySerializationMode mode)
        {
            Mode = mode;
        }

        public BinarySerializationMode Mode { get; set; }
    }

    /// <summary>
    /// Stores an object graph as a tree of its public read-write properties, in XML or in a
    /// binary form, and builds it again. Simple values (numbers, strings, enums, dates) are kept
    /// as invariant text; lists as their items; other objects as their properties. Properties
    /// marked ExcludeFromSerialization are skipped.
    /// </summary>
    public class SharpSerializer
    {
        private const byte KindNull = 0;
        private const byte KindSimple = 1;
        private const byte KindComplex = 2;
        private const byte KindCollection = 3;

        private readonly SharpSerializerSettings m_Settings;
        private readonly bool m_Binary;

        public SharpSerializer(SharpSerializerXmlSettings settings)
        {
            m_Settings = settings;
        }

        public SharpSerializer(SharpSerializerBinarySettings settings)
        {
            m_Settings = settings;
            m_Binary = true;
        }

        public void Serialize(object data, string filePath)
        {
            using (Stream stream = File.Create(filePath))
                Serialize(data, stream);
        }

        public void Serialize(object data, Stream stream)
        {
            Node root = Describe("Root", data, typeof(object));
            if (m_Binary)
                WriteBinary(root, new BinaryWriter(stream, Encoding.UTF8));
            else
            {
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.OmitXmlDeclaration = true;
                xmlSettings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(stream, xmlSettings))
                    WriteXml(root, writer);
            }
        }

        public object Deserialize(string filePath)
        {
            using (Stream stream = File.OpenRead(filePath))
                return Deserialize(stream);
        }

        public object Deserialize(Stream stream)
        {
            Node root;
            if (m_Binary)
            {
                root = ReadBinary(new BinaryReader(stream, Encoding.UTF8), new List<string>());
            }
            else
            {
                XmlDocument document = new XmlDocument();
                document.Load(stream);
                root = ReadXml(document.DocumentElement);
            }
            return Build(root, typeof(object));
        }

        #region Object graph to tree and back

        private class Node
        {
            public byte Kind;
            public string Name;
            public string TypeName;
            public string Value;
            public List<Node> Children = new List<Node>();
        }

        /// <summary>
        /// The type name is stored only where the value's type differs from the declared one.
        /// </summary>
        private Node Describe(string name, object value, System.Type declaredType)
        {
            Node node = new Node();
            node.Name = name;
            if (value == null)
            {
                node.Kind = KindNull;
                return node;
            }
            System.Type type = value.GetType();
            node.TypeName = (type == declaredType) ? null : TypeToName(type);
            if (IsSimple(type))
            {
                node.Kind = KindSimple;
                node.Value = ToText(value);
            }
            else if (value is IList)
            {
                node.Kind = KindCollection;
                System.Type itemType = ItemType(type);
                foreach (object item in (IList)value)
                    node.Children.Add(Describe(string.Empty, item, itemType));
            }
            else
            {
                node.Kind = KindComplex;
                foreach (PropertyInfo property in StoredProperties(type))
                    node.Children.Add(Describe(property.Name, property.GetValue(value, null), property.PropertyType));
            }
            return node;
        }

        private object Build(Node node, System.Type declaredType)
        {
            if (node.Kind == KindNull)
                return null;
            System.Type type = (node.TypeName != null) ? NameToType(node.TypeName) : declaredType;
            if (node.Kind == KindSimple)
                return FromText(node.Value, type);
            if (node.Kind == KindCollection)
            {
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(type.GetElementType(), node.Children.Count);
                    for (int i = 0; i < node.Children.Count; i++)
                        array.SetValue(Build(node.Children[i], type.GetElementType()), i);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (Node child in node.Children)
                    list.Add(Build(child, ItemType(type)));
                return list;
            }
            object result = Activator.CreateInstance(type);
            Dictionary<string, PropertyInfo> properties = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo property in StoredProperties(type))
                properties[property.Name] = property;
            foreach (Node child in node.Children)
            {
                PropertyInfo property;
                if (properties.TryGetValue(child.Name, out property))
                    property.SetValue(result, Build(child, property.PropertyType), null);
            }
            return result;
        }

        private static IEnumerable<PropertyInfo> StoredProperties(System.Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null &&
                    property.GetIndexParameters().Length == 0 &&
                    !property.IsDefined(typeof(ExcludeFromSerializationAttribute), true))
                    yield return property;
            }
        }

        private static System.Type ItemType(System.Type listType)
        {
            if (listType.IsArray)
                return listType.GetElementType();
            return listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
        }

        private static bool IsSimple(System.Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
                return ((DateTime)value).Ticks.ToString(CultureInfo.InvariantCulture);
            if (value is TimeSpan)
                return ((TimeSpan)value).Ticks.ToString(CultureInfo.InvariantCulture);
            if (value is Enum || value is Guid)
                return value.ToString();
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, System.Type type)
        {
            if (type == typeof(DateTime))
                return new DateTime(long.Parse(text, CultureInfo.InvariantCulture));
            if (type == typeof(TimeSpan))
                return new TimeSpan(long.Parse(text, CultureInfo.InvariantCulture));
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Guid))
                return new Guid(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private string TypeToName(System.Type type)
        {
            ITypeNameConverter converter = m_Settings.AdvancedSettings.TypeNameConverter;
            if (converter != null)
                return converter.ConvertToTypeName(type);
            string name = type.AssemblyQualifiedName;
            StringBuilder result = new StringBuilder();
            foreach (string part in name.Split(new string[] { ", " }, StringSplitOptions.None))
            {
                if ((!m_Settings.IncludeAssemblyVersionInTypeName && part.StartsWith("Version=")) ||
                    (!m_Settings.IncludeCultureInTypeName && part.StartsWith("Culture=")) ||
                    (!m_Settings.IncludePublicKeyTokenInTypeName && part.StartsWith("PublicKeyToken=")))
                    continue;
                if (result.Length > 0)
                    result.Append(", ");
                result.Append(part);
            }
            return result.ToString();
        }

        private System.Type NameToType(string name)
        {
            ITypeNameConverter converter = m_Settings.AdvancedSettings.TypeNameConverter;
            System.Type type = (converter != null) ? converter.ConvertToType(name) : System.Type.GetType(name, false);
            if (type == null)
                throw new InvalidOperationException("Unknown type in stored data: " + name);
            return type;
        }

        #endregion

        #region XML form

        private static readonly string[] XmlKinds = { "Null", "Simple", "Complex", "Collection" };

        private static void WriteXml(Node node, XmlWriter writer)
        {
            writer.WriteStartElement(XmlKinds[node.Kind]);
            if (!string.IsNullOrEmpty(node.Name))
                writer.WriteAttributeString("name", node.Name);
            if (node.TypeName != null)
                writer.WriteAttributeString("type", node.TypeName);
            if (node.Kind == KindSimple)
                writer.WriteAttributeString("value", node.Value);
            foreach (Node child in node.Children)
                WriteXml(child, writer);
            writer.WriteEndElement();
        }

        private static Node ReadXml(XmlElement element)
        {
            Node node = new Node();
            node.Kind = (byte)Array.IndexOf(XmlKinds, element.Name);
            if (node.Kind > KindCollection)
                throw new InvalidOperationException("Unknown element in stored data: " + element.Name);
            node.Name = element.GetAttribute("name");
            node.TypeName = element.HasAttribute("type") ? element.GetAttribute("type") : null;
            node.Value = element.GetAttribute("value");
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                    node.Children.Add(ReadXml((XmlElement)child));
            }
            return node;
        }

        #endregion

        #region Binary form

        private void WriteBinary(Node root, BinaryWriter writer)
        {
            WriteBinary(root, writer, new Dictionary<string, int>());
            writer.Flush();
        }

        private void WriteBinary(Node node, BinaryWriter writer, Dictionary<string, int> typeNames)
        {
            writer.Write(node.Kind);
            writer.Write(node.Name ?? string.Empty);
            if (node.Kind == KindNull)
                return;
            if (node.TypeName == null)
            {
                // -2: the declared type.
                writer.Write(-2);
            }
            else
            {
                // A known name is written as its number; a new one as -1 and the name.
                int index;
                if (typeNames.TryGetValue(node.TypeName, out index))
                {
                    writer.Write(index);
                }
                else
                {
                    typeNames[node.TypeName] = typeNames.Count;
                    writer.Write(-1);
                    writer.Write(node.TypeName);
                }
            }
            if (node.Kind == KindSimple)
            {
                writer.Write(node.Value);
                return;
            }
            writer.Write(node.Children.Count);
            foreach (Node child in node.Children)
                WriteBinary(child, writer, typeNames);
        }

        private static Node ReadBinary(BinaryReader reader, List<string> typeNames)
        {
            Node node = new Node();
            node.Kind = reader.ReadByte();
            node.Name = reader.ReadString();
            if (node.Kind == KindNull)
                return node;
            int index = reader.ReadInt32();
            if (index == -2)
            {
                node.TypeName = null;
            }
            else if (index < 0)
            {
                node.TypeName = reader.ReadString();
                if (!typeNames.Contains(node.TypeName))
                    typeNames.Add(node.TypeName);
            }
            else
            {
                node.TypeName = typeNames[index];
            }
            if (node.Kind == KindSimple)
            {
                node.Value = reader.ReadString();
                return node;
            }
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                node.Children.Add(ReadBinary(reader, typeNames));
            return node;
        }

        #endregion
    }
}
