using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace TalraZo.System.Runtime.Serialization.Formatters.Binary
{
    /// <summary>
    /// Writes and reads object graphs in the framework's binary format. On the desktop the
    /// framework's own formatter does the work; the library's license is checked before the first
    /// formatter is made.
    /// </summary>
    public sealed class BinaryFormatter
    {
        private static readonly object licenseLock = new object();

        private FormatterAssemblyStyle assemblyFormat = FormatterAssemblyStyle.Simple;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BinaryFormatter()
        {
            CheckLicense(Assembly.GetCallingAssembly());
        }

        public FormatterAssemblyStyle AssemblyFormat
        {
            get { return assemblyFormat; }
            set { assemblyFormat = value; }
        }

        public void Serialize(Stream serializationStream, object graph)
        {
            if (serializationStream == null)
                throw new ArgumentNullException("serializationStream");

            CreateFormatter().Serialize(serializationStream, graph);
        }

        public object Deserialize(Stream serializationStream)
        {
            if (serializationStream == null)
                throw new ArgumentNullException("serializationStream");

            try
            {
                return CreateFormatter().Deserialize(serializationStream);
            }
            catch (global::System.Runtime.Serialization.SerializationException e)
            {
                throw new SerializationException(e.Message, e);
            }
        }

        private global::System.Runtime.Serialization.Formatters.Binary.BinaryFormatter CreateFormatter()
        {
            var formatter = new global::System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.AssemblyFormat = (global::System.Runtime.Serialization.Formatters.FormatterAssemblyStyle)assemblyFormat;
            return formatter;
        }

        /// <summary>
        /// Called by reflection by the object senders and receivers so that their internal
        /// classes may be written; the framework's formatter reads non-public types already.
        /// </summary>
        private static void GrantAccess()
        {
        }

        private static void CheckLicense(Assembly callingAssembly)
        {
            lock (licenseLock)
            {
                if (!LicenseReader.licenseRead)
                {
                    LicenseReader.Read(callingAssembly, OnLicensedProduct);
                    LicenseReader.licenseRead = true;
                }
            }
        }

        private static void OnLicensedProduct(object sender, LicenseEventArgs e)
        {
            e.Result = true;
        }
    }
}
