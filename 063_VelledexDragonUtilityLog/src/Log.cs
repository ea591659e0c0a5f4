/*
 * Formats messages into entries and hands them to each storage writer, dropping entries below a
 * minimum level read once at construction. The constructor reads a trace flag from the
 * local-machine registry and creates the key with the flag at 0 if either is missing. A positive
 * flag lowers the minimum to Trace; otherwise it stays at Info. The six public methods all funnel
 * into the private Write, which checks the input, builds one entry and passes that same object to
 * every writer in list order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;

namespace Velledex.Dragon.Utility.Log
{
    public class Log : ILog
    {

        private const string TraceEnabledValueName = "TraceEnabled";
        private readonly List<ILogStorageWriter> _logStorageWriters;
        private readonly Level _minLoggingLevel;

        internal Log(List<ILogStorageWriter> storages)
        {
            // The list is kept, not copied, so writers added to it later also receive entries.
            _logStorageWriters = storages;
            _minLoggingLevel = Level.Info; // by default

            RegistryKey rk = Registry.LocalMachine.OpenSubKey(LogSettingsRegistrySubKey);
            try
            {
                // A missing key and a missing value both lead to writing the default of 0. When
                // the key already exists, CreateSubKey opens it for writing.
                if (rk == null || rk.GetValue(TraceEnabledValueName) == null)
                {
                    // Setup default value, if it isn't set
                    rk = Registry.LocalMachine.CreateSubKey(LogSettingsRegistrySubKey);
                    rk.SetValue(TraceEnabledValueName, 0, RegistryValueKind.DWord);
                    // _minLoggingLevel remains at Level.Info
                }
                else
                {
                    // if trace is enabled, min level is Trace, else Info
                    _minLoggingLevel = (int)rk.GetValue(TraceEnabledValueName) > 0 ? Level.Trace : Level.Info;
                }
            }
            catch (UnauthorizedAccessException)
            {
                // no write rights for the default value, _minLoggingLevel remains at Level.Info
            }
            catch (System.Security.SecurityException)
            {
                // no write rights for the default value, _minLoggingLevel remains at Level.Info
            }
            finally
            {
                // rk holds whichever key was opened last, which on the default path is the created
                // one.
                if (rk != null)
                    rk.Close();
            }           
        }


        string LogSettingsRegistrySubKey
        {
            get
            {
                // Windows CE uses a key under Software, while other systems use one under
                // SOFTWARE\Classes.
                if (Environment.OSVersion.Platform == System.PlatformID.WinCE)
                {
                    return @"Software\Velledex_Process_Management\PlatformCommunications\Log";
                }
                else
                {
                    return @"SOFTWARE\Classes\HCP\Velledex_Process_Management\PlatformCommunications\Log";
                }
            }
        }

        public void Trace(string format, params object[] args)
        {
            Write(Level.Trace, format, args);
        }

        public void Debug(string format, params object[] args)
        {
            Write(Level.Debug, format, args);
        }

        public void Info(string format, params object[] args)
        {
            Write(Level.Info, format, args);
        }

        public void Warn(string format, params object[] args)
        {
            Write(Level.Warn, format, args);
        }

        public void Error(string format, params object[] args)
        {
            Write(Level.Error, format, args);
        }

        public void Fatal(string format, params object[] args)
        {
            Write(Level.Fatal, format, args);
        }

        /// <summary>
        /// The level check runs first, so disabled levels cost no formatting. For example, with the
        /// Info minimum, Debug (1) is below Info (2) and returns at once. A null format also drops
        /// the call silently.
        /// </summary>
        private void Write(Level level, string format, params object[] args)
        {
            // check level
            if (level < _minLoggingLevel)           
                return;
            
            // check and corect params
            if (format == null)
                return;            

            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // Null arguments are replaced in the caller's own params array, so
                    // string.Format prints <NULL> instead of an empty field.
                    if (args[i] == null)
                        args[i] = "<NULL>";
                }
            }
            
            // A format string that doesn't match args throws inside this try and is swallowed, as
            // is any writer's exception. A throwing writer also stops the writers after it from
            // getting that entry.
            try
            {
                // everything seems to be ok, so log it
                LogEntry entry = new LogEntry
                                     {
                                         ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId,
                                         Level = level,
                                         Message = string.Format(format, args),
                                         TimeStamp = DateTime.Now
                                     };

                foreach (var writer in _logStorageWriters)
                {
                    writer.Write(entry);
                }
            }
            catch(Exception)
            {
                // no exceptions on the loggining
            }
        }        
    }
}
