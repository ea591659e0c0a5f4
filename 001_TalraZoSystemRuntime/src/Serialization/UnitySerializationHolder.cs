using System;

namespace TalraZo.System.Runtime.Serialization
{
    /// <summary>
    /// Writes the values by which the framework's System.UnitySerializationHolder stands for a
    /// Type or for DBNull.Value in a stream.
    /// </summary>
    internal static class UnitySerializationHolder
    {
        private const int NullUnity = 0x0002;
        private const int RuntimeTypeUnity = 0x0004;

        internal static void GetTypeData(Type type, SerializationInfo info)
        {
            GetUnitySerializationInfo(info, RuntimeTypeUnity, type.FullName, type.Module.Assembly.FullName);
        }

        internal static void GetDBNullData(DBNull value, SerializationInfo info)
        {
            GetUnitySerializationInfo(info, NullUnity, null, null);
        }

        private static void GetUnitySerializationInfo(SerializationInfo info, int unityType, string data, string assemblyName)
        {
            info.FullTypeName = "System.UnitySerializationHolder";
            info.AssemblyName = FormatterServices.mscorlib;
            info.AddValue("Data", data, typeof(string));
            info.AddValue("UnityType", unityType);
            info.AddValue("AssemblyName", assemblyName ?? String.Empty, typeof(string));
        }
    }
}
