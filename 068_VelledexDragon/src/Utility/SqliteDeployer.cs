/*
 * Writes embedded SQLite libraries to disk. On Windows CE they go to the filesystem root;
 * elsewhere they go under the current directory, with native interop copies in x86 and x64
 * subfolders. Each write is wrapped in an empty catch, so failures pass silently and later writes
 * still run.
 */
using System;
using System.IO;


namespace Velledex.Dragon.Utility {
    public static class SqliteDeployer {
        public static void Deploy() {
            EmbeddedResources resources = new EmbeddedResources();

            // On Windows CE only presence is checked, so an existing managed DLL skips writing the
            // interop file even if that file is missing.
            if (Environment.OSVersion.Platform == PlatformID.WinCE) {

                if (!File.Exists(@"\System.Data.SQLite.dll")) {
                    try {
                        FileExtensions.WriteAllBytes(@"\System.Data.SQLite.dll", resources.Load("System.Data.SQLite.WinCE.dll"));
                    } catch { }

                    try {
                        FileExtensions.WriteAllBytes(@"\SQLite.Interop.094.dll", resources.Load("SQLite.Interop.094.dll"));
                    } catch { }
                }
            } else {
                // These relative paths resolve against the current working directory, which need
                // not be the executable's folder.
                if (!File.Exists(@".\System.Data.SQLite.dll")) {
                    extractPcLibraries(resources);
                } else {
                    // Only file size is compared: for example, 1,000,000 bytes on disk against
                    // 1,000,001 embedded triggers a rewrite, but equal sizes with different
                    // content do not.
                    FileInfo fileInfo = new FileInfo(@".\System.Data.SQLite.dll");
                    long fileSizeExists = fileInfo.Length;
                    // The x86 resource is the one that extractPcLibraries writes as
                    // System.Data.SQLite.dll, so it is the correct comparison.
                    long fileSizeEmbedded = resources.GetFileSize("System.Data.SQLite.x86.dll");
                    if (fileSizeExists != fileSizeEmbedded) {
                        extractPcLibraries(resources);
                    }
                }
            }
        }

        private static void extractPcLibraries(EmbeddedResources resources) {
            try {
                FileExtensions.WriteAllBytes(@".\System.Data.SQLite.dll", resources.Load("System.Data.SQLite.x86.dll"));
            } catch { }

            try {
                // CreateDirectory does nothing if the folder already exists, so repeated
                // deployments are fine.
                Directory.CreateDirectory("x86");
                FileExtensions.WriteAllBytes(@".\x86\SQLite.Interop.dll", resources.Load("SQLite.Interop.x86.dll"));
            } catch { }

            try {
                Directory.CreateDirectory("x64");
                FileExtensions.WriteAllBytes(@".\x64\SQLite.Interop.dll", resources.Load("SQLite.Interop.x64.dll"));
            } catch { }
        }
    }
}
