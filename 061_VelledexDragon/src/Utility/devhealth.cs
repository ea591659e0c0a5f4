using System;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using System.Reflection;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Optional set of flags to be used in the DevHealth.Run method.
    /// </summary>
    [FlagsAttribute]
    public enum Options
    {
        /// <summary>
        /// None sets no bits, so the tool is started with an empty argument string.
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// Show System
        /// </summary>
        System = 0x00000001,

        /// <summary>
        /// Show Memory
        /// </summary>
        Map = 0x00000002,

        /// <summary>
        /// Show Processes
        /// </summary>
        Proc = 0x00000004,

        /// <summary>
        /// Show Modules
        /// </summary>
        Mod = 0x00000008,

        /// <summary>
        /// Show Heaps
        /// </summary>
        Heap = 0x00000010,

        /// <summary>
        /// Show Module Dependencies
        /// </summary>
        Depend = 0x00000020,

        /// <summary>
        /// Ignore Duplicated Modules
        /// </summary>
        IgnoreDup = 0x00000040,

        /// <summary>
        /// IgnoreDup, Pte and Timer sit outside All and are appended only when set explicitly.
        /// </summary>
        Pte = 0x00000080,

        /// <summary>
        /// Show Timers
        /// </summary>
        Timer = 0x00000100,

        /// <summary>
        /// Show Everything (the same as Depend | Heap | Mod | Proc | Map | System)
        /// </summary>
        All = 0x0000003F,
    }


    /// <summary>
    /// A Utility class to wrap DevHealth functionality for testing purposes.
    /// </summary>
    public static class DevHealth
    {
        #region Constants...

        /// <summary>
        /// Every caller that must not overlap has to use this same lock name.
        /// </summary>
        private const string DevHealthMutexName = "Velledex.Dragon.Utility.DevHealth";
        private const string ExePath = @"\Windows\devhealth.exe";
        private const string DllPath = @"\Windows\devhealthdll.dll";

        #endregion

        #region Public API...

        /// <summary>
        /// Generates Device Health Status Report (DevHealth.exe).
        /// </summary>
        /// <param name="options">Optional set of flags that can be set to True (i.e. 3). The flags are: 1 - System; 2 - Memory; 4 - Processes; 8 - Modules; 16 - Heaps; 32 - Module Dependencies.</param>
        /// <param name="isBlockingCall">Should the call be blocking (wait for the process to end)?</param>
        public static void Run(Options options, bool isBlockingCall)
        {
            using (NamedLock.Create(DevHealthMutexName)) // Apparently, multiple instances cause the device to hang and have to be restarted!
            {
                // Unpacking happens inside the lock so that two callers never write the same file
                // at once.
                Unpack();
                RunInternal(options, isBlockingCall);
            }
        }

        #endregion

        #region Implementation detail...

        /// <summary>
        /// Restores the original "devhealth.exe*" executables (if needed).
        /// </summary>
        private static void Unpack()
        {
            // Write failures are swallowed. If the file is still absent, the error surfaces later
            // when Process.Start runs.
            if (!File.Exists(ExePath))
                try { FileExtensions.WriteAllBytes(ExePath, Resource.devhealth); }
                catch { }

            // The DLL is restored on its own check, so a present exe never prevents the DLL from
            // being written, and the reverse holds too.
            if (!File.Exists(DllPath))
                try { FileExtensions.WriteAllBytes(DllPath, Resource.devhealthdll); }
                catch { }
        }

        private static void RunInternal(Options options, bool isBlockingCall)
        {
            // Each argument carries a leading space, so the string is empty or starts with a space
            // and needs no separator logic.
            var args = new StringBuilder();

            // Options.All is a mask of the six section bits, so passing All also appends each of
            // those six names. For example, All yields " all depend heap map mod proc system".
            if ((options & Options.All) == Options.All)
                args.Append(" all");

            if ((options & Options.Depend) == Options.Depend)
                args.Append(" depend");

            if ((options & Options.Heap) == Options.Heap)
                args.Append(" heap");

            if ((options & Options.IgnoreDup) == Options.IgnoreDup)
                args.Append(" ignoredup");

            if ((options & Options.Map) == Options.Map)
                args.Append(" map");

            if ((options & Options.Mod) == Options.Mod)
                args.Append(" mod");

            if ((options & Options.Proc) == Options.Proc)
                args.Append(" proc");

            if ((options & Options.Pte) == Options.Pte)
                args.Append(" pte");

            if ((options & Options.System) == Options.System)
                args.Append(" system");

            if ((options & Options.Timer) == Options.Timer)
                args.Append(" timer");

            // With isBlockingCall false, Run returns and releases the lock as soon as the process
            // starts, so the lock then covers only unpacking and launch. Disposing the Process
            // object does not stop the tool.
            using (var process = Process.Start(ExePath, args.ToString()))
            {
                if (isBlockingCall)
                    process.WaitForExit();
            }
        }

        #endregion
    }



    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resource
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is created lazily on first access and then reused.
                if ((object.ReferenceEquals(resourceMan, null)))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velledex.Dragon.Utility.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                // While this is null, ResourceManager looks resources up using the current UI
                // culture.
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static byte[] devhealth
        {
            get
            {
                object obj = ResourceManager.GetObject("devhealth", resourceCulture);
                // The cast yields null if no resource of this name is found, and WriteAllBytes
                // then receives null.
                return ((byte[])(obj));
            }
        }

        internal static byte[] devhealthdll
        {
            get
            {
                object obj = ResourceManager.GetObject("devhealthdll", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }


}
