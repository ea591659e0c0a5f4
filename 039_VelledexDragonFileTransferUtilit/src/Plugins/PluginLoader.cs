/*
 * Turns a profile into a workflow by loading the plugin assembly it names and asking that
 * assembly's provider for one. GetAssemblyFullName decides where the file is: from the global
 * assembly cache through the fusion.dll COM interface when the profile asks for it, falling back
 * to the current directory, or from the current directory otherwise. It also rewrites the
 * profile's AssemblyName, so later calls with the same profile see the normalized name.
 */
using System;
using System.Linq;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;
using System.Reflection;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using System.IO;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.FileTransferUtility.App.Api.Plugins
{
    /// <summary>
    /// This is an internal class used to load plugins by profiles
    /// </summary>
    internal sealed class PluginLoader
    {
        public WorkflowBase LoadPlugin(Profile profile, IPlatformServiceManager psm)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            if (psm == null)
            {
                throw new ArgumentNullException("psm");
            }
            string assemblyName = GetAssemblyFullName(profile);

            var assembly = Assembly.LoadFile(assemblyName);

            // Takes the first concrete type whose interfaces, inherited ones included, contain
            // IWorkflowProvider; Activator.CreateInstance then needs that type to have a public
            // parameterless constructor.
            var service = assembly.GetTypes()
                    .Where(t => !t.IsAbstract)
                    .FirstOrDefault(t => t.GetInterfaces().Contains(typeof(IWorkflowProvider)));

            if (service == null)
                throw new ArgumentException(string.Format("The assembly '{0}' is not contains the implementation of IWorkflowProvider interface", assemblyName));

            var createdService = (IWorkflowProvider)Activator.CreateInstance(service);
            return createdService.GetWorkflow(profile, psm);
        }

        private static string GetAssemblyFullName(Profile profile)
        {
           string result;
            // Example: in cache mode "Foo.dll" becomes "Foo" for the lookup, and if the lookup
            // throws the path is "<current dir>\Foo.dll"; otherwise "Foo" becomes "Foo.dll". The
            // extension check is case-sensitive, so ".DLL" is left unchanged.
            if (profile.AssemblyLoadUseGac)
            {
                //Currently FileExists function not exists in the Gac, in that case we will take the path from the Gac.
                if (Path.GetExtension(profile.AssemblyName) == ".dll")
                {
                    profile.AssemblyName = Path.GetFileNameWithoutExtension(profile.AssemblyName);
                }
                try
                {
                    result = GetAssemblyPath(profile.AssemblyName);
                }
                catch (Exception)
                {
                    // Any failure from GetAssemblyPath, including a COM error turned into an
                    // exception, lands here.
                    result = string.Format(@"{0}\{1}.dll", Environment.CurrentDirectory, profile.AssemblyName);
                }
            }
            else
            {
                if (Path.GetExtension(profile.AssemblyName) != ".dll")
                {
                    profile.AssemblyName = profile.AssemblyName + ".dll";
                }

                result = string.Format(@"{0}\{1}", Environment.CurrentDirectory, profile.AssemblyName);
            }
            return result;
        }


        [ComImport, Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IAssemblyCache
        {
    #pragma warning disable 108
            /// <summary>
            /// Placeholder that keeps QueryAssemblyInfo in the second slot of the COM interface's
            /// method table; the declaration order must match the native interface.
            /// </summary>
            void Reserved0();

            [PreserveSig]
            IntPtr QueryAssemblyInfo(Int32 flags, [MarshalAs(UnmanagedType.LPWStr)]string assemblyName, ref AssemblyInfo assemblyInfo);
    #pragma warning restore 108
        }

        private struct AssemblyInfo
        {
            public int cbAssemblyInfo; // size of this structure for future expansion
            public int assemblyFlags;
            public long assemblySizeInKB;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string currentAssemblyPath;

            public int cchBuf; // size of path buf.
        }


        public static string GetAssemblyPath(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            string assemblyName = name;

            AssemblyInfo assemblyInfo = new AssemblyInfo();
            assemblyInfo.cchBuf = 1024; // should be fine...
            // The string is pre-filled to the size given in cchBuf, so the native call has room to
            // write the path into it.
            assemblyInfo.currentAssemblyPath = new String('\0', (int)assemblyInfo.cchBuf);

            IAssemblyCache ac;
            IntPtr ret = CreateAssemblyCache(out ac, 0);

            // A zero return means success; any failure code is turned into an exception by
            // ThrowExceptionForHR, which the GAC branch of GetAssemblyFullName catches.
            if (ret == IntPtr.Zero)
            {
                ret = ac.QueryAssemblyInfo(0x1, assemblyName, ref assemblyInfo);
                if (ret != IntPtr.Zero)
                {
                    Marshal.ThrowExceptionForHR(ret.ToInt32());
                }
            }
            else
            {
                Marshal.ThrowExceptionForHR(ret.ToInt32());

            }
            return assemblyInfo.currentAssemblyPath;

        }

        [DllImport("fusion.dll")]
        private static extern IntPtr CreateAssemblyCache(out IAssemblyCache ppAsmCache, int reserved);

    }
}
