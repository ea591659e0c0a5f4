using System;
using System.IO;
using System.Linq;
using Velledex.Dragon.Utility;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// UpdateShell.exe: "update &lt;package URI&gt;" installs a package over the contents it holds,
    /// "uninstall &lt;id&gt; [&lt;id&gt; ...]" removes contents. The exit code is an ExitCode value.
    /// </summary>
    internal static class Program
    {
        private const string UpdateCommand = "update";
        private const string UninstallCommand = "uninstall";

        private static int Main(string[] args)
        {
            var log = new ShellLog(Path.ChangeExtension(typeof(Program).Assembly.Location, "log"));

            bool isUpdating = args.Length == 2 && args[0].Cmp(UpdateCommand);
            bool isUninstalling = args.Length >= 2 && args[0].Cmp(UninstallCommand);
            Uri uri;

            if (!(isUpdating && Uri.TryCreate(args[1], UriKind.Absolute, out uri)) && !isUninstalling)
            {
                log.Error("Invalid arguments: {0}", string.Join(" ", args));
                Console.Error.WriteLine("Usage: UpdateShell update <package URI> | uninstall <content ID> [<content ID> ...]");
                return (int)ExitCode.InvalidArguments;
            }

            try
            {
                IUpdateLogic updateLogic;
                IUninstallLogic uninstallLogic;
                IUserInteraction userInteraction;
                new UpgradeShellBootstrapper().Bootstrap(out updateLogic, out uninstallLogic, out userInteraction,
                    isUpdating, isUpdating ? args[1] : null);

                bool restartRequired;
                if (isUpdating)
                {
                    log.Info("Updating from {0}", args[1]);
                    bool exitRequired;
                    updateLogic.Update(args[1], out restartRequired, out exitRequired);
                }
                else
                {
                    log.Info("Uninstalling {0}", string.Join(" ", args.Skip(1)));
                    uninstallLogic.Uninstall(args.Skip(1).ToArray(), out restartRequired);
                }

                log.Info("Done. Restart required: {0}", restartRequired);
                return (int)(restartRequired ? ExitCode.RestartRequired : ExitCode.Success);
            }
            catch (Exception e)
            {
                log.Error("{0}", e);
                Console.Error.WriteLine(e.Message);
                return (int)ExitCode.InternalError;
            }
        }
    }
}
