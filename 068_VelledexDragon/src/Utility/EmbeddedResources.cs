/*
 * Reads manifest resources from one assembly, by default the one containing this class, either as
 * a full byte array or as just the resource's length.
 */
using System;
using System.IO;
using System.Reflection;

namespace Velledex.Dragon.Utility {
    internal class EmbeddedResources {
        private readonly Assembly _assembly;

        /// <summary>
        /// GetExecutingAssembly resolves to the assembly holding this class, so default instances
        /// read resources embedded alongside this code.
        /// </summary>
        internal EmbeddedResources()
            : this(Assembly.GetExecutingAssembly()) {
        }

        internal EmbeddedResources(Assembly assembly) {
            if (assembly == null) {
                throw new ArgumentNullException("assembly");
            }

            this._assembly = assembly;
        }


        /// <summary>
        /// The whole stream is read using its Length; an unknown name gives a null stream, so the
        /// BinaryReader constructor throws ArgumentNullException.
        /// </summary>
        internal byte[] Load(string name) {
            using (Stream resourceStream = _assembly.GetManifestResourceStream(name))
            using (BinaryReader resourceReader = new BinaryReader(resourceStream))
                return resourceReader.ReadBytes((int)resourceStream.Length);
        }

        /// <summary>
        /// Nothing is read here; an unknown name gives a null stream and Length throws
        /// NullReferenceException.
        /// </summary>
        internal long GetFileSize(string name) {
            using (Stream resourceStream = _assembly.GetManifestResourceStream(name))
                return resourceStream.Length;
        }
    }
}
