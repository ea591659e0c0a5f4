namespace TalraZo.System.Runtime.Serialization {
    using System = global::System;
    using global::System;
    using global::System.Globalization;
    using global::System.Reflection;
    using global::System.Threading;
    using global::System.Security.Permissions;
    using global::System.Collections;
    using TalraZo.System.Runtime.Serialization.Formatters;
    using global::System.Configuration.Assemblies;
    using global::System.Collections.Specialized;
    using global::System.Collections.Generic;
    
    /// <summary>
    /// All members are static, and the private constructor throws, so no instance exists. The
    /// member cache, the serializable-type set and the non-serialized member table are each guarded
    /// by locking the dictionary itself in the methods that take a lock.
    /// </summary>
    public sealed class FormatterServices {
        /// <summary>
        /// Selects instance fields of any visibility. It is used both for the serialized type's own
        /// fields and, in GetUninitializedObject, to find a parameterless constructor whether
        /// public or not. Because Public is included and DeclaredOnly is not, GetFields with these
        /// flags also returns public fields inherited from base classes.
        /// </summary>
        internal const BindingFlags FieldBindingFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
        /// <summary>
        /// Assembly name used for runtime type redirects. RegisterRuntimeTypeBindingRedirect
        /// appends it and ResolveRuntimeTypeBindingRedirect builds lookups with it, so both must
        /// see the same value for entries to match.
        /// </summary>
        internal static string mscorlib = "mscorlib";
        /// <summary>
        /// Cached Object type. The base-class walks stop on reaching it, and GetTypeIsSerializable
        /// accepts it without asking any handler.
        /// </summary>
        private static Type typeOfObject = typeof(Object);
        /// <summary>
        /// Forward map from a parsed assembly-qualified name to the type it resolves to. Its keys
        /// carry the name after the target-framework adjustment.
        /// </summary>
        private static AssemblyQualifiedNameToTypeRedirectionDictionary typeRedirect = new AssemblyQualifiedNameToTypeRedirectionDictionary();
        /// <summary>
        /// Reverse of typeRedirect, written alongside it by RegisterTypeBindingRedirect. A second
        /// registration for the same type replaces that type's entry here, so the last registered
        /// name wins.
        /// </summary>
        private static TypeToAssemblyQualifiedNameRedirectionDictionary typeRedirectReverse = new TypeToAssemblyQualifiedNameRedirectionDictionary();
        /// <summary>
        /// Assembly name redirects keyed by the source name after
        /// AdjustKnownAssemblyNameToTargetFramework. StringDictionary compares keys without regard
        /// to case, and its indexer yields null for a missing key, which the Resolve methods treat
        /// as no redirect.
        /// </summary>
        private static StringDictionary assemblyRedirect = new StringDictionary();
        /// <summary>
        /// Reverse of assemblyRedirect: keyed by the redirect target as given, holding the adjusted
        /// source name.
        /// </summary>
        private static StringDictionary assemblyRedirectReverse = new StringDictionary();
        /// <summary>
        /// For each type, a Hashtable used as a set of field names to leave out. Keys are generic
        /// type definitions rather than constructed generics, because RegisterNonSerializedMembers
        /// and GetSerializableMembersCore both reduce a generic type to its definition first.
        /// </summary>
        private static NonSerializedMembersDictionary nonSerializedMembersDictionary = new NonSerializedMembersDictionary();
        /// <summary>
        /// Default binder passed to FieldInfo.SetValue in PopulateObjectMembers.
        /// </summary>
        private static Binder binder = Type.DefaultBinder;
        /// <summary>
        /// Member arrays computed by GetSerializableMembersCore, keyed by type and streaming
        /// context, with an initial capacity of 16. Entries are only added, never removed or
        /// cleared.
        /// </summary>
        private static MemberInfoCache memberInfoCache = new MemberInfoCache(16);
        /// <summary>
        /// Used as a set: keys are registered types and the values are null. Generic types must be
        /// registered by their definition, such as List&lt;&gt;, because CheckTypeIsSerializable
        /// looks up the definition.
        /// </summary>
        private static SerializableTypeCache serializableTypes = new SerializableTypeCache();
        /// <summary>
        /// Starts at Net2x, so names registered at startup that carry the known token are
        /// normalized to version 2. Changing it through the TargetFramework property rebuilds the
        /// redirect tables.
        /// </summary>
        private static TargetFramework targetFramework = TargetFramework.Net2x;
        /// <summary>
        /// Shared empty arrays for the parameterless constructor lookup and call, so
        /// GetUninitializedObject does not allocate a new array on each call.
        /// </summary>
        internal static readonly Type[] EmptyTypes = new Type[0];
        internal static readonly Object[] EmptyParams = new Object[0];

        /// <summary>
        /// Throws on any attempt to construct, so the class is used only through its static
        /// members.
        /// </summary>
        private FormatterServices() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fills the registries in a fixed order: serializable generics, excluded member names,
        /// serializable types, runtime type redirects, the platform-specific comparers, and finally
        /// the assembly redirect for the loaded System assembly. It runs before any static member
        /// is first used, so these entries are in place before the first check or member lookup.
        /// </summary>
        static FormatterServices() {
            // These four generic definitions are registered again one by one below.
            // RegisterSerializableType ignores a type that is already present, so the repeats
            // change nothing.
            RegisterSerializableTypes(
                    typeof(System.Collections.ObjectModel.Collection<>),
                    typeof(System.Collections.Generic.List<>),
                    typeof(System.Collections.Generic.Queue<>), 
                    typeof(System.Collections.Generic.SortedList<,>)
                );

            // Field names listed here are dropped from GetSerializableMembers results for the
            // type, and for every construction of it when it is generic. This holds whether the
            // type is serialized directly or appears as a base class. Names must equal
            // FieldInfo.Name exactly.
            RegisterNonSerializedMembers(typeof(System.Collections.ArrayList), "_syncRoot");
            RegisterNonSerializedMembers(typeof(Object).Assembly.GetType("System.Collections.ArrayList+ArrayListEnumeratorSimple", false), "isArrayList");
            RegisterNonSerializedMembers(typeof(System.Collections.BitArray), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.Generic.List<>), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.ObjectModel.Collection<>), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.ObjectModel.ReadOnlyCollection<>), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.Queue), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.SortedList), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.Stack), "_syncRoot");
            // Several fields can be excluded in one call. The params array is merged into any set
            // already registered for the type, and names that are already present are skipped.
            RegisterNonSerializedMembers(typeof(System.Globalization.CultureInfo), "m_cultureTableRecord", "m_isInherited", "m_isSafeCrossDomain", "m_createdDomainID", "m_consoleFallbackCulture", "m_nonSortName", "m_sortName");
            RegisterNonSerializedMembers(typeof(System.Globalization.DateTimeFormatInfo), "m_cultureTableRecord", "m_langName", "m_compareInfo", "allYearMonthPatterns");
            RegisterNonSerializedMembers(typeof(System.Globalization.RegionInfo), "m_cultureTableRecord");
            RegisterNonSerializedMembers(typeof(System.Globalization.StringInfo), "m_indexes");
            RegisterNonSerializedMembers(typeof(System.Globalization.TextElementEnumerator), "strLen", "currTextElementLen");
            RegisterNonSerializedMembers(typeof(System.Globalization.TextInfo), "m_textInfoID");
            RegisterNonSerializedMembers(typeof(System.IO.Stream), "_readDelegate");
            RegisterNonSerializedMembers(typeof(System.Resources.ResourceSet), "Reader");
            RegisterNonSerializedMembers(typeof(System.Security.Cryptography.DSAParameters), "X");
            RegisterNonSerializedMembers(typeof(System.Security.Cryptography.RSAParameters), "P", "Q", "DP", "DQ", "InverseQ", "D");
            RegisterNonSerializedMembers(typeof(System.String), "m_arrayLength", "m_stringLength", "m_firstChar");
            RegisterNonSerializedMembers(typeof(System.Collections.Generic.Queue<>), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.Generic.SortedList<,>), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.Generic.Stack<>), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.Collections.Specialized.ListDictionary), "_syncRoot");
            RegisterNonSerializedMembers(typeof(System.ComponentModel.BindingList<>), "itemTypeProperties", "propertyChangedEventHandler", "onAddingNew", "onListChanged", "lastChangeIndex");
            RegisterNonSerializedMembers(typeof(System.Net.IPAddress), "m_ToString");

            // Types registered below pass CheckTypeIsSerializable even if their metadata lacks the
            // Serializable flag. The enums in this list would pass anyway through the IsEnum test,
            // so for them registration only adds a set entry.
            RegisterSerializableType(typeof(System.Array));
            // Non-public nested types cannot be named with typeof, so they are reached by name
            // through GetType on the assembly that holds Object, with throwOnError false.
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Array+ArrayEnumerator", false));
            RegisterSerializableType(typeof(System.ArraySegment<>));
            RegisterSerializableType(typeof(System.Attribute));
            RegisterSerializableType(typeof(System.AttributeTargets));
            RegisterSerializableType(typeof(System.AttributeUsageAttribute));
            RegisterSerializableType(typeof(System.Boolean));
            RegisterSerializableType(typeof(System.Byte));
            RegisterSerializableType(typeof(System.Char));
            RegisterSerializableType(typeof(System.CharEnumerator));
            RegisterSerializableType(typeof(System.CLSCompliantAttribute));
            RegisterSerializableType(typeof(System.Collections.ArrayList));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.ArrayList+ArrayListEnumeratorSimple", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.ArrayList+IListWrapper", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.ArrayList+IListWrapper+IListWrapperEnumWrapper", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.ArrayList+SyncArrayList", false));
            RegisterSerializableType(typeof(System.Collections.BitArray));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.BitArray+BitArrayEnumeratorSimple", false));
            RegisterSerializableType(typeof(System.Collections.CaseInsensitiveComparer));
            RegisterSerializableType(typeof(System.Collections.CaseInsensitiveHashCodeProvider));
            RegisterSerializableType(typeof(System.Collections.CollectionBase));
            RegisterSerializableType(typeof(System.Collections.DictionaryEntry));
            RegisterSerializableType(typeof(System.Collections.Generic.Comparer<>));
            RegisterSerializableType(typeof(System.Collections.Generic.EqualityComparer<>));
            RegisterSerializableType(typeof(System.Collections.Generic.KeyValuePair<,>));
            RegisterSerializableType(typeof(System.Collections.Generic.List<>));
            RegisterSerializableType(typeof(System.Collections.Generic.Queue<>));
            RegisterSerializableType(typeof(System.Collections.Generic.SortedList<,>));
            // These nested generic types are looked up in the assembly that holds Uri rather than
            // in the assembly of Object. The backquote-2 suffix names the open generic with two
            // type parameters, which matches the definition that CheckTypeIsSerializable reduces
            // constructed types to.
            RegisterSerializableType(typeof(System.Uri).Assembly.GetType("System.Collections.Generic.SortedList`2+Enumerator", false));
            RegisterSerializableType(typeof(System.Uri).Assembly.GetType("System.Collections.Generic.SortedList`2+KeyList", false));
            RegisterSerializableType(typeof(System.Uri).Assembly.GetType("System.Collections.Generic.SortedList`2+SortedListKeyEnumerator", false));
            RegisterSerializableType(typeof(System.Uri).Assembly.GetType("System.Collections.Generic.SortedList`2+SortedListValueEnumerator", false));
            RegisterSerializableType(typeof(System.Uri).Assembly.GetType("System.Collections.Generic.SortedList`2+ValueList", false));
            RegisterSerializableType(typeof(System.Collections.Generic.Stack<>));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.Hashtable+HashtableEnumerator", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.Hashtable+KeyCollection", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.Hashtable+ValueCollection", false));
            RegisterSerializableType(typeof(System.Collections.ObjectModel.Collection<>));
            RegisterSerializableType(typeof(System.Collections.ObjectModel.KeyedCollection<,>));
            RegisterSerializableType(typeof(System.Collections.ObjectModel.ReadOnlyCollection<>));
            RegisterSerializableType(typeof(System.Collections.Queue));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.Queue+QueueEnumerator", false));
            RegisterSerializableType(typeof(System.Collections.SortedList));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.SortedList+KeyList", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.SortedList+SortedListEnumerator", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.SortedList+SyncSortedList", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.SortedList+ValueList", false));
            RegisterSerializableType(typeof(System.Collections.Specialized.HybridDictionary));
            RegisterSerializableType(typeof(System.Collections.Specialized.ListDictionary));
            RegisterSerializableType(typeof(System.Uri).Assembly.GetType("System.Collections.Specialized.ListDictionary+DictionaryNode", false));
            RegisterSerializableType(typeof(System.Uri).Assembly.GetType("System.Collections.Specialized.NameObjectCollectionBase+NameObjectKeysEnumerator", false));
            RegisterSerializableType(typeof(System.Collections.Specialized.StringDictionary));
            RegisterSerializableType(typeof(System.Collections.Stack));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.Stack+StackEnumerator", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.Collections.Stack+SyncStack", false));
            RegisterSerializableType(typeof(System.ComponentModel.BindingList<>));
            RegisterSerializableType(typeof(System.Configuration.Assemblies.AssemblyHashAlgorithm));
            RegisterSerializableType(typeof(System.Configuration.Assemblies.AssemblyVersionCompatibility));
            RegisterSerializableType(typeof(System.Data.MappingType));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlBinary));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlBoolean));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlByte));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlCompareOptions));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlDateTime));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlDecimal));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlDouble));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlGuid));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlInt16));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlInt32));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlInt64));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlMoney));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlSingle));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlString));
            RegisterSerializableType(typeof(System.Data.SqlTypes.SqlXml));
            RegisterSerializableType(typeof(System.DateTimeKind));
            RegisterSerializableType(typeof(System.DayOfWeek));
            RegisterSerializableType(typeof(System.Decimal));
            RegisterSerializableType(typeof(System.Diagnostics.ConditionalAttribute));
            RegisterSerializableType(typeof(System.Diagnostics.DebuggerHiddenAttribute));
            RegisterSerializableType(typeof(System.Diagnostics.DebuggerNonUserCodeAttribute));
            RegisterSerializableType(typeof(System.Diagnostics.DebuggerStepThroughAttribute));
            RegisterSerializableType(typeof(System.Double));
            RegisterSerializableType(typeof(System.Enum));
            RegisterSerializableType(typeof(System.EventArgs));
            RegisterSerializableType(typeof(System.FlagsAttribute));
            RegisterSerializableType(typeof(System.Globalization.Calendar));
            RegisterSerializableType(typeof(System.Globalization.CalendarWeekRule));
            RegisterSerializableType(typeof(System.Globalization.CompareInfo));
            RegisterSerializableType(typeof(System.Globalization.CompareOptions));
            RegisterSerializableType(typeof(System.Globalization.CultureInfo));
            RegisterSerializableType(typeof(System.Globalization.CultureTypes));
            RegisterSerializableType(typeof(System.Globalization.DateTimeFormatInfo));
            RegisterSerializableType(typeof(System.Globalization.DateTimeStyles));
            RegisterSerializableType(typeof(System.Globalization.DaylightTime));
            RegisterSerializableType(typeof(System.Globalization.GregorianCalendar));
            RegisterSerializableType(typeof(System.Globalization.GregorianCalendarTypes));
            RegisterSerializableType(typeof(System.Globalization.JapaneseCalendar));
            RegisterSerializableType(typeof(System.Globalization.KoreanCalendar));
            RegisterSerializableType(typeof(System.Globalization.NumberFormatInfo));
            RegisterSerializableType(typeof(System.Globalization.NumberStyles));
            RegisterSerializableType(typeof(System.Globalization.RegionInfo));
            RegisterSerializableType(typeof(System.Globalization.StringInfo));
            RegisterSerializableType(typeof(System.Globalization.TaiwanCalendar));
            RegisterSerializableType(typeof(System.Globalization.TextElementEnumerator));
            RegisterSerializableType(typeof(System.Globalization.TextInfo));
            RegisterSerializableType(typeof(System.Globalization.ThaiBuddhistCalendar));
            RegisterSerializableType(typeof(System.Globalization.UnicodeCategory));
            RegisterSerializableType(typeof(System.Guid));
            RegisterSerializableType(typeof(System.Int16));
            RegisterSerializableType(typeof(System.Int32));
            RegisterSerializableType(typeof(System.Int64));
            RegisterSerializableType(typeof(System.IO.BinaryWriter));
            RegisterSerializableType(typeof(System.IO.FileAccess));
            RegisterSerializableType(typeof(System.IO.FileAttributes));
            RegisterSerializableType(typeof(System.IO.FileMode));
            RegisterSerializableType(typeof(System.IO.FileShare));
            RegisterSerializableType(typeof(System.IO.MemoryStream));
            RegisterSerializableType(typeof(System.IO.SeekOrigin));
            RegisterSerializableType(typeof(System.IO.Stream));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.IO.Stream+NullStream", false));
            RegisterSerializableType(typeof(System.IO.StreamReader));
            RegisterSerializableType(typeof(System.IO.StreamWriter));
            RegisterSerializableType(typeof(System.IO.StringReader));
            RegisterSerializableType(typeof(System.IO.StringWriter));
            RegisterSerializableType(typeof(System.IO.TextReader));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.IO.TextReader+NullTextReader", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.IO.TextReader+SyncTextReader", false));
            RegisterSerializableType(typeof(System.IO.TextWriter));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.IO.TextWriter+NullTextWriter", false));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.IO.TextWriter+SyncTextWriter", false));
            RegisterSerializableType(typeof(System.MarshalByRefObject));
            RegisterSerializableType(typeof(System.Net.EndPoint));
            RegisterSerializableType(typeof(System.Net.IPAddress));
            RegisterSerializableType(typeof(System.Net.IPEndPoint));
            RegisterSerializableType(typeof(System.Nullable<>));
            RegisterSerializableType(typeof(System.Object));
            RegisterSerializableType(typeof(System.ObsoleteAttribute));
            RegisterSerializableType(typeof(System.PlatformID));
            RegisterSerializableType(typeof(System.Random));
            RegisterSerializableType(typeof(System.Reflection.AssemblyNameFlags));
            RegisterSerializableType(typeof(System.Reflection.Binder));
            RegisterSerializableType(typeof(System.Reflection.BindingFlags));
            RegisterSerializableType(typeof(System.Reflection.CallingConventions));
            RegisterSerializableType(typeof(System.Reflection.ConstructorInfo));
            RegisterSerializableType(typeof(System.Reflection.DefaultMemberAttribute));
            RegisterSerializableType(typeof(System.Reflection.EventAttributes));
            RegisterSerializableType(typeof(System.Reflection.EventInfo));
            RegisterSerializableType(typeof(System.Reflection.FieldAttributes));
            RegisterSerializableType(typeof(System.Reflection.FieldInfo));
            RegisterSerializableType(typeof(System.Reflection.MemberInfo));
            RegisterSerializableType(typeof(System.Reflection.MemberTypes));
            RegisterSerializableType(typeof(System.Reflection.MethodAttributes));
            RegisterSerializableType(typeof(System.Reflection.MethodBase));
            RegisterSerializableType(typeof(System.Reflection.MethodImplAttributes));
            RegisterSerializableType(typeof(System.Reflection.MethodInfo));
            RegisterSerializableType(typeof(System.Reflection.ParameterAttributes));
            RegisterSerializableType(typeof(System.Reflection.ParameterInfo));
            RegisterSerializableType(typeof(System.Reflection.ParameterModifier));
            RegisterSerializableType(typeof(System.Reflection.PropertyAttributes));
            RegisterSerializableType(typeof(System.Reflection.PropertyInfo));
            RegisterSerializableType(typeof(System.Reflection.TypeAttributes));
            RegisterSerializableType(typeof(System.Resources.ResourceManager));
            RegisterSerializableType(typeof(System.Resources.ResourceSet));
            RegisterSerializableType(typeof(System.Runtime.CompilerServices.CustomConstantAttribute));
            RegisterSerializableType(typeof(System.Runtime.CompilerServices.DateTimeConstantAttribute));
            RegisterSerializableType(typeof(System.Runtime.CompilerServices.DecimalConstantAttribute));
            RegisterSerializableType(typeof(System.Runtime.CompilerServices.IndexerNameAttribute));
            RegisterSerializableType(typeof(System.Runtime.CompilerServices.MethodCodeType));
            RegisterSerializableType(typeof(System.Runtime.CompilerServices.MethodImplAttribute));
            RegisterSerializableType(typeof(System.Runtime.CompilerServices.MethodImplOptions));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.CallingConvention));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.CharSet));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.ClassInterfaceType));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.ComInterfaceType));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.CurrencyWrapper));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.DispatchWrapper));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.ErrorWrapper));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.GCHandleType));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.LayoutKind));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.TypeLibTypeFlags));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.UnknownWrapper));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.UnmanagedType));
            RegisterSerializableType(typeof(System.Runtime.InteropServices.VarEnum));
            RegisterSerializableType(typeof(System.SByte));
            RegisterSerializableType(typeof(System.Security.Cryptography.CipherMode));
            RegisterSerializableType(typeof(System.Security.Cryptography.CryptoStreamMode));
            RegisterSerializableType(typeof(System.Security.Cryptography.CspProviderFlags));
            RegisterSerializableType(typeof(System.Security.Cryptography.DSAParameters));
            RegisterSerializableType(typeof(System.Security.Cryptography.KeyNumber));
            RegisterSerializableType(typeof(System.Security.Cryptography.PaddingMode));
            RegisterSerializableType(typeof(System.Security.Cryptography.RSAParameters));
            RegisterSerializableType(typeof(System.Security.Permissions.SecurityAction));
            RegisterSerializableType(typeof(System.Security.Policy.Evidence));
            RegisterSerializableType(typeof(System.Single));
            RegisterSerializableType(typeof(System.String));
            RegisterSerializableType(typeof(System.StringComparer));
            RegisterSerializableType(typeof(System.StringComparison));
            RegisterSerializableType(typeof(Object).Assembly.GetType("System.SZArrayHelper+SZGenericArrayEnumerator`1", false));
            RegisterSerializableType(typeof(System.Text.ASCIIEncoding));
            RegisterSerializableType(typeof(System.Text.Decoder));
            RegisterSerializableType(typeof(System.Text.Encoder));
            RegisterSerializableType(typeof(System.Text.Encoding));
            RegisterSerializableType(typeof(System.Text.RegularExpressions.Capture));
            RegisterSerializableType(typeof(System.Text.RegularExpressions.CaptureCollection));
            RegisterSerializableType(typeof(System.Text.RegularExpressions.Group));
            RegisterSerializableType(typeof(System.Text.RegularExpressions.GroupCollection));
            RegisterSerializableType(typeof(System.Text.RegularExpressions.Match));
            RegisterSerializableType(typeof(System.Text.RegularExpressions.MatchCollection));
            RegisterSerializableType(typeof(System.Text.UnicodeEncoding));
            RegisterSerializableType(typeof(System.Text.UTF7Encoding));
            RegisterSerializableType(typeof(System.Text.UTF8Encoding));
            RegisterSerializableType(typeof(System.Threading.ApartmentState));
            RegisterSerializableType(typeof(System.Threading.ThreadPriority));
            RegisterSerializableType(typeof(System.TimeSpan));
            RegisterSerializableType(typeof(System.TimeZone));
            RegisterSerializableType(typeof(System.Type));
            RegisterSerializableType(typeof(System.TypeCode));
            RegisterSerializableType(typeof(System.UInt16));
            RegisterSerializableType(typeof(System.UInt32));
            RegisterSerializableType(typeof(System.UInt64));
            RegisterSerializableType(typeof(System.UnhandledExceptionEventArgs));
            RegisterSerializableType(typeof(System.ValueType));
            RegisterSerializableType(typeof(System.Version));
            RegisterSerializableType(typeof(void));
            // Runtime redirects bind a type name qualified only by mscorlib to the given type of
            // this library. For example, the SerializationException entry is stored as the text
            // 'System.Runtime.Serialization.SerializationException, mscorlib'. That text is parsed
            // into that type name and the assembly 'mscorlib', with the corlib flag set.
            RegisterRuntimeTypeBindingRedirect("System.Runtime.Remoting.Messaging.Header", typeof(TalraZo.System.Runtime.Remoting.Messaging.Header));
            RegisterRuntimeTypeBindingRedirect("System.Runtime.Serialization.SerializationException", typeof(SerializationException));

            // Assembly holding Uri. It is used for the platform-specific comparer types and as the
            // redirect target below.
            Assembly systemDll = typeof(System.Uri).Assembly;
            // These comparer types are registered only when running on the WinCE platform.
            // Comparer<> is already in the set, so registering it again has no effect.
            if (Environment.OSVersion.Platform == PlatformID.WinCE) {

                RegisterSerializableType(typeof(System.Collections.Generic.Comparer<>));
                RegisterSerializableType(systemDll.GetType("System.Collections.Generic.GenericComparer`1", false));
                RegisterSerializableType(systemDll.GetType("System.Collections.Generic.NullableComparer`1", false));
                RegisterSerializableType(systemDll.GetType("System.Collections.Generic.ObjectComparer`1", false));

            }
            // Maps the fixed System name to the full name of the System assembly actually loaded,
            // and maps the loaded name back. Under the default Net2x target the key is stored
            // unchanged, since its version already reads 2. After a switch to Net4x, the setter
            // re-registers it with version 4.
            RegisterAssemblyBindingRedirect("System, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", systemDll.FullName);
        }

        /// <summary>
        /// Throws SerializationException unless the type passes one of these tests, in order: it is
        /// an interface or carries the Serializable flag; it is an enum; it is in
        /// serializableTypes; or GetTypeIsSerializable accepts it. A constructed generic is reduced
        /// to its definition before the enum and registry tests. So Foo&lt;int&gt; without the flag
        /// passes when Foo&lt;&gt; was registered, while registering Foo&lt;int&gt; itself would
        /// not help. The message names the type and its assembly.
        /// </summary>
        internal static void CheckTypeIsSerializable(Type type) {
            if (type.IsInterface || (type.Attributes & TypeAttributes.Serializable) == TypeAttributes.Serializable) {
                return;
            }
            if (type.IsGenericType) {
                type = type.GetGenericTypeDefinition();
            }
            if (type.IsEnum) {
                return;
            }
            // The registry is checked first and the event only on a miss, so handlers are not
            // called for registered types.
            if (!serializableTypes.ContainsKey(type) && !GetTypeIsSerializable(type)) {
                throw new SerializationException(String.Format(CultureInfo.CurrentCulture, AssemblyResources.Ser_NonSerializableType, type.FullName, type.Module.Assembly.FullName));
            }
        }

        /// <summary>
        /// Runs the same tests as the single-argument overload, with a surrogate check added before
        /// the generic reduction. A selector that supplies a surrogate for the type as given makes
        /// it pass. The enum test also runs here before the reduction.
        /// </summary>
        internal static void CheckTypeIsSerializable(Type type, ISurrogateSelector selector, StreamingContext context) {
            if (type.IsInterface || (type.Attributes & TypeAttributes.Serializable) == TypeAttributes.Serializable) {
                return;
            }
            // A null selector skips this test. GetSurrogate's out argument overwrites only the
            // local selector, which is not read afterwards.
            if (selector != null && selector.GetSurrogate(type, context, out selector) != null) {
                return;
            }
            if (type.IsEnum) {
                return;
            }

            if (type.IsGenericType) {
                type = type.GetGenericTypeDefinition();
            }

            if (!serializableTypes.ContainsKey(type) && !GetTypeIsSerializable(type)) {
                throw new SerializationException(String.Format(CultureInfo.CurrentCulture, AssemblyResources.Ser_NonSerializableType, type.FullName, type.Module.Assembly.FullName));
            }

        }

        [CLSCompliant(false)]
        public static void CheckTypeSecurity(Type type, TypeFilterLevel securityLevel) {
        }

        /// <summary>
        /// Reads each listed field from obj into an array at the same index. The result therefore
        /// lines up with members as GetSerializableMembers returns them and as
        /// PopulateObjectMembers expects them. An empty members array yields an empty array.
        /// </summary>
        public static Object[] GetObjectData(Object obj, MemberInfo[] members) {
            if (obj == null) {
                throw new ArgumentNullException("obj");
            }
            if (members == null) {
                throw new ArgumentNullException("members");
            }
            int numberOfMembers = members.Length;
            Object[] data = new Object[numberOfMembers];

            for (int i = 0; i < numberOfMembers; i++) {
                MemberInfo currMember = members[i];
                // A null entry is reported with ArgumentNullException, whose parameter text is the
                // formatted message holding the index.
                if (currMember == null) {
                    throw new ArgumentNullException(String.Format(CultureInfo.InvariantCulture, AssemblyResources.Ser_MemberIsNullRef, i));
                }
                // Non-field entries are passed with their index to
                // SerializationException.ThrowFormat. The cast below gives null for anything that
                // is not a FieldInfo, and then that slot stays null.
                if (currMember.MemberType != MemberTypes.Field) {
                    SerializationException.ThrowFormat(AssemblyResources.Ser_MemberIsNotField, i);
                }

                FieldInfo field = (currMember as FieldInfo);
                if (field != null) {
                    data[i] = field.GetValue(obj);
                }
            }
            return data;
        }

        /// <summary>
        /// Collects the given type and its base classes, up to but not including Object, into
        /// parentTypes, nearest first, skipping interfaces. It returns whether all their simple
        /// names differ. A null type yields null, 0 and true. GetSerializableMembersCore uses the
        /// result to choose between Name and FullName as the prefix for inherited fields.
        /// </summary>
        private static bool GetParentTypesArray(Type type, out Type[] parentTypes, out int count) {
            bool bUniqueNamesOnly = true;
            parentTypes = null;
            count = 0;
            if (type == null) {
                return bUniqueNamesOnly;
            }

            while (type != typeOfObject) {
                if (!type.IsInterface) {
                    String typeName = type.Name;
                    if (bUniqueNamesOnly) {
                        // Compares the name against the types already collected and stops at the
                        // first duplicate; after one duplicate is found, no further comparisons
                        // are made. The length and first-character tests rule out most names
                        // cheaply before the full string comparison. Example: bases Ns1.Node and
                        // Ns2.Node both have the Name 'Node', so the result becomes false.
                        for (int i = 0; i < count; i++) {
                            String currName = parentTypes[i].Name;
                            if (currName.Length == typeName.Length && currName[0] == typeName[0] && typeName == currName) {
                                bUniqueNamesOnly = false;
                                break;
                            }
                        }
                    }

                    // Grows the array when it is full. The first allocation has 8 slots and each
                    // growth doubles it, so the ninth type copies 8 entries into a 16-slot array.
                    // The array can be longer than count, so callers read only the first count
                    // entries.
                    if (parentTypes == null || count == parentTypes.Length) {
                        Type[] temp = new Type[Math.Max(count * 2, 8)];
                        if (parentTypes != null) {
                            Array.Copy(parentTypes, 0, temp, 0, count);
                        }
                        parentTypes = temp;
                    }
                    parentTypes[count++] = type;
                }

                type = type.BaseType;
            }
            return bUniqueNamesOnly;
        }

        public static Object GetSafeUninitializedObject(Type type) {
            return FormatterServices.GetUninitializedObject(type);
        }

        /// <summary>
        /// Uses a context whose state is All. Results are cached under that context, separately
        /// from calls that pass another context.
        /// </summary>
        public static MemberInfo[] GetSerializableMembers(Type type) {
            return GetSerializableMembers(type, new StreamingContext(StreamingContextStates.All));
        }

        /// <summary>
        /// Computes the member list once per type and context, under a lock on the cache, so
        /// concurrent first calls for the same key compute it only once. Every hit returns the same
        /// array instance, so a caller that changes its entries changes what later callers receive.
        /// The core computation takes only the type, so different contexts for one type produce
        /// separate but equal arrays.
        /// </summary>
        public static MemberInfo[] GetSerializableMembers(Type type, StreamingContext context) {
            if (type == null) {
                throw new ArgumentNullException("type");
            }
            MemberInfo[] serializableMembers = null;
            TypeContextHolder typeContext = new TypeContextHolder(type, context);
            // The core takes the nonSerializedMembersDictionary lock while this one is held.
            // RegisterNonSerializedMembers takes only that inner lock, so the two locks are always
            // acquired in the same order. An exception from the core leaves nothing cached for the
            // key.
            lock (memberInfoCache) {
                if (!memberInfoCache.TryGetValue(typeContext, out serializableMembers)) {
                    serializableMembers = GetSerializableMembersCore(type);
                    memberInfoCache.Add(typeContext, serializableMembers);
                }
            }  
            return serializableMembers;
        }

        /// <summary>
        /// Returns null rather than throwing when the assembly has no type of that name, since
        /// throwOnError is false.
        /// </summary>
        public static Type GetTypeFromAssembly(Assembly assembly, String name) {
            if (assembly == null) {
                throw new ArgumentNullException("assembly");
            }
            return assembly.GetType(name, false);
        }

        /// <summary>
        /// Creates an instance by running a constructor. Value types and arrays of value types go
        /// through Activator.CreateInstance; other types go through their parameterless constructor
        /// of any visibility. Abstract types and interfaces raise MemberAccessException. Without
        /// such a constructor, ResolveObjectConstruction handlers are asked in subscription order
        /// and the first non-null Result is returned. If no handler supplies one, a
        /// MissingMethodException names the type.
        /// </summary>
        public static Object GetUninitializedObject(Type type) {
            if (type == null) {
                throw new ArgumentNullException("type");
            }

            if (type.IsValueType || (type.IsArray && type.GetElementType().IsValueType)) {
                return Activator.CreateInstance(type);
            } else {
                if(type.IsAbstract || type.IsInterface) {
                    throw new MemberAccessException();
                }
                ConstructorInfo ctor = type.GetConstructor(FieldBindingFlags, null, EmptyTypes, null);
                if (ctor == null) {
                    // Copying the event to a local keeps the null check and the calls on one
                    // delegate, even if handlers are added or removed in the meantime.
                    ResolveObjectConstructionEventHandler handler = ResolveObjectConstruction;
                    if (handler != null) {
                        ResolveObjectConstructionEventArgs args = new ResolveObjectConstructionEventArgs(type);
                        // All handlers share one args object and run one at a time. The loop
                        // returns as soon as Result is non-null, so later handlers run only while
                        // it is still null.
                        foreach (ResolveObjectConstructionEventHandler resolveObjectConstructionHandler in handler.GetInvocationList()) {
                            resolveObjectConstructionHandler(null, args);
                            if (args.Result != null) {
                                return args.Result;
                            }

                        }
                    }
                    throw new MissingMethodException(String.Format(CultureInfo.InvariantCulture, AssemblyResources.Ser_FormServ_NoDefaultConstruct, type.FullName));
                }
                // The constructor body runs here on every call, with its side effects.
                return ctor.Invoke(EmptyParams);

            }

        }

        /// <summary>
        /// Builds the member list for one type. It takes the type's own instance fields, public and
        /// non-public, including inherited public ones, and drops fields named in the
        /// non-serialized registry for its generic definition and fields marked NotSerialized. For
        /// classes it then appends each base class's non-public instance fields, wrapped with that
        /// class's name. Own fields come first, then base-class fields, nearest base first.
        /// </summary>
        private static MemberInfo[] GetSerializableMembersCore(Type type) {
            // Interfaces have no fields to serialize, so they return an empty array before the
            // serializability check.
            if (type.IsInterface) {
                return new MemberInfo[0];
            }
            // Throws for a type that fails the check, and GetSerializableMembers then caches
            // nothing.
            CheckTypeIsSerializable(type);
            MemberInfo[] members = null;
            FieldInfo[] classFields = type.GetFields(FormatterServices.FieldBindingFlags);

            // The lock keeps the excluded-name sets stable while this type and its bases are
            // filtered.
            lock (nonSerializedMembersDictionary) {
                Hashtable nonSerializableFields;
                Type t = type;
                if (t.IsGenericType) {
                    t = t.GetGenericTypeDefinition();
                }
                nonSerializedMembersDictionary.TryGetValue(t, out nonSerializableFields);
                // The first pass only counts kept fields, so the result can be sized exactly.
                // Example: five fields with two excluded give three, and the second pass copies
                // those three in their GetFields order. When nothing is excluded, the GetFields
                // array itself is used without a copy.
                int consideredFields = 0;
                for (int i = 0; i < classFields.Length; i++) {
                    if ((nonSerializableFields == null || !nonSerializableFields.ContainsKey(classFields[i].Name)) && !classFields[i].IsNotSerialized) {
                        consideredFields++;
                    }
                }
                if (consideredFields == classFields.Length) {
                    members = classFields;
                } else {
                    members = new MemberInfo[consideredFields];
                    consideredFields = 0;
                    for (int i = 0; i < classFields.Length; i++) {
                        if ((nonSerializableFields == null || !nonSerializableFields.ContainsKey(classFields[i].Name)) && !classFields[i].IsNotSerialized) {
                            members[consideredFields] = classFields[i];
                            consideredFields++;
                        }
                    }

                }

                // Enums and value types return only their own fields; the base-class walk below
                // applies to classes only.
                if (type.IsEnum || type.IsValueType) {
                    return members;
                }
                // Starts the walk at the direct base. The type itself is not passed to
                // GetParentTypesArray, so the name-uniqueness test covers only the bases.
                type = type.BaseType; 

                if (type != typeOfObject && type != null) {
                    Type[] parentTypes;
                    int parentTypeCount;
                    bool parentFieldsUnique = GetParentTypesArray(type, out parentTypes, out parentTypeCount);

                    if (parentTypeCount > 0) {
                        FieldInfo[] parentFields;
                        ArrayList serializableFields = new ArrayList();

                        for (int i = 0; i < parentTypeCount; i++) {
                            type = parentTypes[i];
                            // Each base must pass the serializability check itself. One base
                            // without the flag, a registration or handler approval makes the whole
                            // type fail with SerializationException.
                            CheckTypeIsSerializable(type);

                            t = type;
                            if (t.IsGenericType) {
                                t = t.GetGenericTypeDefinition();
                            }

                            nonSerializedMembersDictionary.TryGetValue(t, out nonSerializableFields);

                            // Only non-public fields are taken from the bases; public inherited
                            // fields already came back from the type's own GetFields call above.
                            parentFields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                            int numberOfFields = parentFields.Length;
                            if (numberOfFields > 0) {
                                // The prefix is the simple name unless two bases share it, in
                                // which case it is the full name, so same-named fields from
                                // different bases stay distinguishable. Example: with bases
                                // Ns1.Node and Ns2.Node, every base's fields are prefixed with its
                                // FullName.
                                string typeName = parentFieldsUnique ? type.Name : type.FullName;
                                for (int j = 0; j < numberOfFields; j++) {
                                    FieldInfo currField = parentFields[j];
                                    if ((nonSerializableFields == null || !nonSerializableFields.ContainsKey(currField.Name)) && !currField.IsNotSerialized) {
                                        serializableFields.Add(new SerializationFieldInfo(currField, typeName));
                                    }
                                }
                            }

                        }

                        // Own fields are copied first and base-class fields after them. When no
                        // base field is kept, the own-field array is returned as it is.
                        if (serializableFields.Count > 0) {
                            MemberInfo[] temp = new MemberInfo[serializableFields.Count + members.Length];
                            Array.Copy(members, temp, members.Length);
                            serializableFields.CopyTo(temp, members.Length);
                            members = temp;
                        }
                    }
                }

            }

            return members;
        }

        /// <summary>
        /// Writes data[i] into members[i] on obj for each index and returns obj itself. The arrays
        /// must be the same length, and each value's position must match the one GetObjectData
        /// produced.
        /// </summary>
        public static Object PopulateObjectMembers(Object obj, MemberInfo[] members, Object[] data) {
            if (obj == null) {
                throw new ArgumentNullException("obj");
            }
            if (members == null) {
                throw new ArgumentNullException("members");
            }
            if (data == null) {
                throw new ArgumentNullException("data");
            }
            if (members.Length != data.Length) {
                throw new ArgumentException(AssemblyResources.Ser_MemberLenDoesntMatchData);
            }
            for (int i = 0; i < members.Length; i++) {
                MemberInfo currMember = members[i];
                if (currMember == null) {
                    throw new ArgumentNullException(String.Format(CultureInfo.InvariantCulture, AssemblyResources.Ser_MemberIsNullRef, i));
                }
                // A null value skips the member entirely, leaving whatever the object already
                // holds. The field-type check is skipped too, so a non-field member paired with
                // null data raises nothing.
                if (data[i] != null) {
                    if (currMember.MemberType != MemberTypes.Field) {
                        SerializationException.ThrowFormat(AssemblyResources.Ser_MemberIsNotField, i);
                    }
                    (currMember as FieldInfo).SetValue(obj, data[i], BindingFlags.Default, binder, null);
                }
            }
            return obj;
        }

        /// <summary>
        /// True for built-in primitives other than IntPtr, and for DateTime, TimeSpan and Decimal.
        /// UIntPtr still counts, since only IntPtr is excluded. String does not count, because it
        /// is not primitive.
        /// </summary>
        internal static bool IsPrimitive(Type type) {
            if ((type.IsPrimitive && type != typeof(IntPtr)) ||
                type == typeof(DateTime) ||
                type == typeof(TimeSpan) ||
                type == typeof(Decimal)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares each interface of the type, including inherited ones, by exact Type equality. A
        /// generic interface definition therefore does not match a constructed one such as
        /// IList&lt;int&gt;. A null type gives false.
        /// </summary>
        internal static bool TypeHasInterface(Type type, Type interfaceType) {
            if (type != null) {
                Type[] interfaces = type.GetInterfaces();
                foreach (Type currType in interfaces) {
                    if (currType == interfaceType) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the type to the set under its lock. A type already present is left as it is, so
        /// repeated registration is harmless. Constructed generic types should be registered by
        /// their definition, as the static constructor does.
        /// </summary>
        public static void RegisterSerializableType(Type type) {
            if (type == null) {
                throw new ArgumentNullException("type");
            }
            lock (serializableTypes) {
                if (!serializableTypes.ContainsKey(type)) {
                    serializableTypes.Add(type, null);
                }
            }
        }

        /// <summary>
        /// Registers each entry in order through RegisterSerializableType, so a null entry throws
        /// after the earlier entries are already added.
        /// </summary>
        public static void RegisterSerializableTypes(params Type[] types) {
            for (int i = 0; i < types.Length; i++) {
                RegisterSerializableType(types[i]);
            }
        }

        /// <summary>
        /// Adds names to the excluded set for the type's generic definition, creating the set on
        /// first use. Member arrays already cached by GetSerializableMembers are not recomputed, so
        /// the exclusion affects only types whose members are computed afterwards.
        /// </summary>
        public static void RegisterNonSerializedMembers(Type type, params String[] memberNames) {
            Hashtable nonSerializedMembers;
            lock (nonSerializedMembersDictionary) {
                if (type.IsGenericType) {
                    type = type.GetGenericTypeDefinition();
                }
                if (!nonSerializedMembersDictionary.TryGetValue(type, out nonSerializedMembers)) {
                    nonSerializedMembers = new Hashtable();
                    nonSerializedMembersDictionary.Add(type, nonSerializedMembers);
                }
                for (int i = 0; i < memberNames.Length; i++) {
                    // The Hashtable compares names with default string equality, which is
                    // case-sensitive. A name already in the set is skipped, because Add would
                    // throw on a duplicate key.
                    if (!nonSerializedMembers.ContainsKey(memberNames[i])) {
                        nonSerializedMembers.Add(memberNames[i], memberNames[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Object passes at once. Any other type passes only if some ResolveTypeIsSerializable
        /// handler sets Result to true. Handlers run in order on a shared args object that starts
        /// at false, and the first true ends the loop. With no handlers the answer is false.
        /// </summary>
        internal static bool GetTypeIsSerializable(Type type) {
            if (type != typeOfObject) {
                ResolveTypeIsSerializableEventHandler handler = ResolveTypeIsSerializable;
                if (handler == null) {
                    return false;
                }
                ResolveTypeIsSerializableEventArgs args = new ResolveTypeIsSerializableEventArgs(type, false);
                foreach (ResolveTypeIsSerializableEventHandler resolveTypeIsSerializableHandler in handler.GetInvocationList()) {
                    resolveTypeIsSerializableHandler(null, args);
                    if (args.Result) {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Raised from GetTypeIsSerializable for types not otherwise accepted, with a null sender.
        /// Because the event is static, a subscription lasts until it is removed.
        /// </summary>
        public static event ResolveTypeIsSerializableEventHandler ResolveTypeIsSerializable;

        /// <summary>
        /// Raised from GetUninitializedObject when a type has no parameterless constructor; a
        /// handler supplies the instance through Result.
        /// </summary>
        public static event ResolveObjectConstructionEventHandler ResolveObjectConstruction;

        /// <summary>
        /// Raised by FireChainRemotingSurrogateSelector with the selector and context passed to it.
        /// </summary>
        public static event ChainRemotingSurrogateSelectorEventHandler ChainRemotingSurrogateSelector;

        /// <summary>
        /// Does nothing when no handler is subscribed. The local copy keeps the check and the call
        /// on the same delegate.
        /// </summary>
        internal static void FireChainRemotingSurrogateSelector(ISurrogateSelector selector, StreamingContext context) {
            ChainRemotingSurrogateSelectorEventHandler handler = ChainRemotingSurrogateSelector;
            if (handler != null) {
                handler(null, new ChainRemotingSurrogateSelectorEventArgs(selector, context));
            }
        }

        /// <summary>
        /// Normalizes only the source name to the current target framework, then stores the
        /// redirect both ways; the target name is stored as given. A second registration for the
        /// same source replaces the first.
        /// </summary>
        public static void RegisterAssemblyBindingRedirect(String assemblyName, String redirectToAssemblyName) {
            if (assemblyRedirect == null) {
                assemblyRedirect = new StringDictionary();
            }
            AdjustKnownAssemblyNameToTargetFramework(ref assemblyName);
            assemblyRedirect[assemblyName] = redirectToAssemblyName;
            assemblyRedirectReverse[redirectToAssemblyName] = assemblyName;
        }

        private static void AdjustKnownAssemblyNameToTargetFramework(ref String name) {
            if (name.IndexOf("b77a5c561934e089", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                if (targetFramework == TargetFramework.Net4x) {
                    name = name.Replace("ersion=2", "ersion=4").Replace("ersion=3", "ersion=4");
                } else {
                    name = name.Replace("ersion=3", "ersion=2").Replace("ersion=4", "ersion=2");
                }
            }
        }

        /// <summary>
        /// Looks up the name as given, without adjusting it to the target framework. On a hit it
        /// replaces the name with the redirect target and returns true; otherwise the name is left
        /// unchanged.
        /// </summary>
        internal static bool ResolveRedirectedAssemblyName (ref String assemblyName) {
            if (assemblyRedirect != null) {
                String redirectedName = assemblyRedirect[assemblyName];
                if (redirectedName != null) {
                    assemblyName = redirectedName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a redirect target back to its adjusted source name. On a miss it leaves the name
        /// unchanged and returns false.
        /// </summary>
        internal static bool ResolveRedirectedAssemblyNameReverse(ref String assemblyName) {
            if (assemblyRedirectReverse != null) {
                String redirectedName = assemblyRedirectReverse[assemblyName];
                if (redirectedName != null) {
                    assemblyName = redirectedName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits the adjusted name into type and assembly parts, stores the type under the holder,
        /// and stores the holder under the type for the reverse direction. Example: 'A.B, Lib,
        /// Culture=neutral' is stored as type 'A.B' in assembly 'Lib, Culture=neutral'.
        /// </summary>
        public static void RegisterTypeBindingRedirect(String assemblyQualifiedName, Type type) {
            AdjustKnownAssemblyNameToTargetFramework(ref assemblyQualifiedName);
            AssemblyQualifiedNameHolder nameHolder = new AssemblyQualifiedNameHolder(assemblyQualifiedName);
            typeRedirect[nameHolder] = type;
            typeRedirectReverse[type] = nameHolder;
        }

        /// <summary>
        /// Builds the lookup key from separate parts. It finds a registered entry only when the
        /// parts and the corlib flag match and the joined text 'typeName, assemblyName' equals the
        /// registered text, because the holder hashes that full string.
        /// </summary>
        internal static bool ResolveTypeBindingRedirect(String assemblyName, String typeName, out Type type) {
            AdjustKnownAssemblyNameToTargetFramework(ref assemblyName);
            AssemblyQualifiedNameHolder nameHolder = new AssemblyQualifiedNameHolder(assemblyName, typeName);
            return typeRedirect.TryGetValue(nameHolder, out type);
        }

        /// <summary>
        /// On a hit, returns the registered names. On a miss, it still fills both outputs, using
        /// the type's FullName and its assembly's full name passed through the reverse assembly
        /// redirect, and returns false. Both paths apply AdjustKnownTypeName to the type name.
        /// </summary>
        internal static bool ResolveTypeBindingRedirectReverse(Type type, out String assemblyName, out String typeName) {
            AssemblyQualifiedNameHolder nameHolder;
            if (typeRedirectReverse.TryGetValue(type, out nameHolder)) {
                typeName = nameHolder.TypeName;
                AdjustKnownTypeName(ref typeName);
                assemblyName = nameHolder.AssemblyName;
                return true;
            }
            typeName = type.FullName;
            AdjustKnownTypeName(ref typeName);
            assemblyName = type.Module.Assembly.FullName;
            ResolveRedirectedAssemblyNameReverse(ref assemblyName);
            return false;
        }

        /// <summary>
        /// Registers under 'typeName, mscorlib', so parsing yields the assembly 'mscorlib' with the
        /// corlib flag set. No token is present, so the framework adjustment changes nothing.
        /// </summary>
        public static void RegisterRuntimeTypeBindingRedirect(String typeName, Type redirectToType) {
            RegisterTypeBindingRedirect(typeName + ", " + mscorlib, redirectToType);
        }

        public static TargetFramework TargetFramework {
            get {
                return targetFramework;
            }
            set {
                if (targetFramework != value) {
                    targetFramework = value;

                    assemblyRedirectReverse.Clear();
                    StringDictionary assemblyRedirect = FormatterServices.assemblyRedirect;
                    FormatterServices.assemblyRedirect = new StringDictionary();
                    foreach (String key in assemblyRedirect.Keys) {
                        RegisterAssemblyBindingRedirect(key, assemblyRedirect[key]);
                    }

                    typeRedirectReverse.Clear();
                    AssemblyQualifiedNameToTypeRedirectionDictionary typeRedirect = FormatterServices.typeRedirect;
                    FormatterServices.typeRedirect = new AssemblyQualifiedNameToTypeRedirectionDictionary();
                    // Each key's AssemblyQualifiedName holds the already adjusted full text, which
                    // the new registration adjusts again for the new target.
                    foreach (KeyValuePair<AssemblyQualifiedNameHolder, Type> pair in typeRedirect) {
                        RegisterTypeBindingRedirect(pair.Key.AssemblyQualifiedName, pair.Value);
                    }

                }
            }
        }

        /// <summary>
        /// Looks up a type name registered through RegisterRuntimeTypeBindingRedirect. The key uses
        /// 'mscorlib' and the corlib flag, so it matches those entries both by parts and by the
        /// joined 'typeName, mscorlib' text.
        /// </summary>
        internal static bool ResolveRuntimeTypeBindingRedirect(String typeName, out Type type) {
            AssemblyQualifiedNameHolder nameHolder = new AssemblyQualifiedNameHolder(mscorlib, typeName, true);
            return typeRedirect.TryGetValue(nameHolder, out type);
        }

        /// <summary>
        /// Succeeds only when the type's registered name belongs to mscorlib. Otherwise it returns
        /// false with the type's FullName, adjusted by AdjustKnownTypeName, so callers receive a
        /// name on both paths.
        /// </summary>
        internal static bool ResolveRuntimeTypeBindingRedirectReverse(Type type, out String typeName) {
            AssemblyQualifiedNameHolder nameHolder;
            if (typeRedirectReverse.TryGetValue(type, out nameHolder) && nameHolder.TypeIsCorlibType) {
                typeName = nameHolder.TypeName;
                AdjustKnownTypeName(ref typeName);
                return true;
            }
            typeName = type.FullName;
            AdjustKnownTypeName(ref typeName);

            return false;
        }

        /// <summary>
        /// Rewrites names that start with that prefix, and Replace then changes every occurrence in
        /// the string, including inside generic arguments. Example:
        /// 'System.Collections.Generic.ValueEqualityComparer`1' becomes
        /// 'System.Collections.Generic.GenericEqualityComparer`1'.
        /// </summary>
        internal static void AdjustKnownTypeName(ref String typeName) {
            if (typeName.StartsWith("System.Collections.Generic.ValueEqualityComparer")) {
                typeName = typeName.Replace("System.Collections.Generic.ValueEqualityComparer", "System.Collections.Generic.GenericEqualityComparer");
            }
        }

        /// <summary>
        /// Key for the type redirect tables, holding the type name, the assembly name, their joined
        /// text and whether the assembly is mscorlib. Equality compares the parts and the flag,
        /// while the hash uses the joined text, so equal keys must also share that text to be found
        /// in a dictionary.
        /// </summary>
        private sealed class AssemblyQualifiedNameHolder {
            private String typeName;
            private String assemblyName;
            private String assemblyQualifiedName;
            private bool typeIsCorlibType;
            /// <summary>
            /// Parses the given text. The corlib flag is set only when the assembly part equals
            /// 'mscorlib' exactly, including case.
            /// </summary>
            internal AssemblyQualifiedNameHolder(String assemblyQualifiedName) {
                this.assemblyQualifiedName = assemblyQualifiedName;
                    ParseAssemblyQualifiedName(assemblyQualifiedName, out typeName, out assemblyName);
                    typeIsCorlibType = assemblyName.Equals(mscorlib);
            }
            internal AssemblyQualifiedNameHolder(String assemblyName, String typeName){
                this.assemblyName = assemblyName;
                this.typeName = typeName;
                this.assemblyQualifiedName = typeName + ", " + assemblyName;
                typeIsCorlibType = assemblyName.Equals(mscorlib);
            }
            /// <summary>
            /// Takes the corlib flag from the caller instead of comparing the assembly name.
            /// </summary>
            internal AssemblyQualifiedNameHolder(String assemblyName, String typeName, bool typeIsCorlibType) {
                this.assemblyName = assemblyName;
                this.typeName = typeName;
                this.typeIsCorlibType = typeIsCorlibType;
                this.assemblyQualifiedName = typeName + ", " + assemblyName;
            }

            /// <summary>
            /// Splits on every comma and trims each piece. The first piece is the type name and the
            /// rest are joined with ', '. Example: 'A.B,Lib, Culture=neutral' gives type 'A.B' and
            /// assembly 'Lib, Culture=neutral'.
            /// </summary>
            internal static void ParseAssemblyQualifiedName(String assemblyQualifiedName, out String typeName, out String assemblyName) {
                String[] parts = assemblyQualifiedName.Split(',');
                for (int i = 0; i < parts.Length; i++) {
                    parts[i] = parts[i].Trim();
                }
                typeName = parts[0];
                assemblyName = String.Join(", ", parts, 1, parts.Length - 1);
            }

            public override bool Equals(Object obj) {
                AssemblyQualifiedNameHolder holder = obj as AssemblyQualifiedNameHolder;
                return holder != null && assemblyName.Equals(holder.assemblyName) && typeName.Equals(holder.typeName) && typeIsCorlibType == holder.typeIsCorlibType;
            }

            public override int GetHashCode() {
                return assemblyQualifiedName.GetHashCode();
            }

            public String AssemblyQualifiedName {
                get {
                    return assemblyQualifiedName;
                }
            }
            public String AssemblyName {
                get {
                    return assemblyName;
                }
            }
            public String TypeName {
                get {
                    return typeName;
                }
            }
            public bool TypeIsCorlibType {
                get {
                    return typeIsCorlibType;
                }
            }
        }
        /// <summary>
        /// Named dictionary types for the static caches and tables; they add no behavior beyond the
        /// base Dictionary apart from the capacity argument here.
        /// </summary>
        private sealed class MemberInfoCache : Dictionary<TypeContextHolder, MemberInfo[]> {
            public MemberInfoCache(int capacity) : base (capacity){
            }
        }
        /// <summary>
        /// Values are unused, because RegisterSerializableType stores null for every key.
        /// </summary>
        private sealed class SerializableTypeCache : Dictionary<Type, Object> {
            public SerializableTypeCache() {
            }
        }
        private sealed class AssemblyQualifiedNameToTypeRedirectionDictionary : Dictionary<AssemblyQualifiedNameHolder, Type> {
        }
        private sealed class TypeToAssemblyQualifiedNameRedirectionDictionary : Dictionary<Type, AssemblyQualifiedNameHolder> {
        }
        private sealed class NonSerializedMembersDictionary : Dictionary<Type, Hashtable> {
        }
    }
}
