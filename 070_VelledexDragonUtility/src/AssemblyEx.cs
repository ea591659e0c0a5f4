using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Extended version of Assembly
    /// </summary>
    public static class AssemblyEx
    {
        #region Extern functions

        /// <summary>
        /// Returns an HRESULT in a pointer-sized value. Zero means success; any other value is
        /// passed to Marshal.ThrowExceptionForHR below.
        /// </summary>
        [DllImport("fusion.dll")]
        private static extern IntPtr CreateAssemblyCache(out IAssemblyCache ppAsmCache, int reserved);

        #region Nested type: AssemblyInfo

        /// <summary>
        /// Field order and types must match the native structure fusion.dll fills in, because it is
        /// marshaled sequentially by position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct AssemblyInfo
        {
            public int cbAssemblyInfo;

            public int assemblyFlags;

            public long assemblySizeInKB;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string currentAssemblyPath;

            public int cchBuf;
        }

        #endregion

        #region Nested type: IAssemblyCache

        /// <summary>
        /// The GUID and the IUnknown-based layout must match the native interface, or the returned
        /// object cannot be used through it.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
        private interface IAssemblyCache
        {
            /// <summary>
            /// Placeholder that keeps QueryAssemblyInfo in the second vtable slot. Removing or
            /// reordering these methods would call the wrong native entry.
            /// </summary>
            void Reserved0();

            /// <summary>
            /// PreserveSig returns the HRESULT as the value instead of throwing it, so
            /// GetAssemblyPath decides how to report it.
            /// </summary>
            [MethodImplAttribute(MethodImplOptions.PreserveSig)]
            IntPtr QueryAssemblyInfo(
                int flags,
                [MarshalAs(UnmanagedType.LPWStr)] string assemblyName,
                ref AssemblyInfo assemblyInfo);
        }

        #endregion

        #endregion

        /// <summary>
        /// The function tries get a Type from an assembly.
        /// </summary>
        /// <param name ="assemblyName">The assembly name (assembly name - Version, PublicKeyToken, ...).</param>
        /// <param name="typeName">The type name.</param>
        /// <returns>The type. If the type does not exist, the functions returns null.</returns>
        public static Type TryGetTypeFromAssembly(string assemblyName, string typeName)
        {
            try
            {
                // Any failure, from the lookup through loading, ends in the catch below and yields
                // null.
                var assembly = GetAssemblyFromGac(assemblyName);

                return assembly.GetType(typeName, false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the assembly by its name (with additional info such as version and public token).
        /// </summary>
        /// <param name="assemblyName">The assembly name, that was used for registration of the assembly in GAC (with additional info such as version and public token).</param>
        /// <returns>The assembly.</returns>
        public static Assembly GetAssemblyFromGac(string assemblyName)
        {
            var name = assemblyName.Split(',')
                .Select(p => p.Trim())
                .ToArray();

            if (name.Length == 0)
                throw new ArgumentException(assemblyName);

            // get path of assembly in GAC
            string assemblyPath = GetAssemblyPath(name[0]);

            // assembly should be loaded into current domain because it is already in GAC
            try
            {
                // If loading by file path throws, the same path string is tried once with
                // Assembly.Load. A second failure propagates to the caller.
                return Assembly.LoadFrom(assemblyPath);
            }
            catch (Exception)
            {
                return Assembly.Load(assemblyPath);
            }
        }

        /// <summary>
        /// Resolves assembly path by its name.
        /// </summary>
        /// <param name="name">The assembly name, that was used for registration of the assembly in GAC (with additional info such as version and public token).</param> 
        /// <returns>Full path of assembly in GAC or in file system.</returns>
        public static string GetAssemblyPath(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            var assemblyName = name;

            var assemblyInfo = new AssemblyInfo();
            // The native side writes the path into this preallocated buffer of 1024 characters.
            // cchBuf tells it that capacity.
            assemblyInfo.cchBuf = 1024;
            assemblyInfo.currentAssemblyPath = new string('\0', assemblyInfo.cchBuf);

            IAssemblyCache assemblyCache;
            IntPtr ret = CreateAssemblyCache(out assemblyCache, 0);

            if (ret == IntPtr.Zero)
            {
                // On a failure HRESULT an exception is thrown rather than an empty path being
                // returned.
                ret = assemblyCache.QueryAssemblyInfo(0x00000001, assemblyName, ref assemblyInfo);

                if (ret != IntPtr.Zero)
                    Marshal.ThrowExceptionForHR(ret.ToInt32());
            }
            else
                Marshal.ThrowExceptionForHR(ret.ToInt32());

            // Marshaling back as LPWStr stops at the first null, so the buffer's trailing padding
            // is not part of the result.
            return assemblyInfo.currentAssemblyPath;
        }
    }
}
