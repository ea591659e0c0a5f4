/*
 * Performs update and uninstall by running UpdateShell.exe from a configured folder and reading
 * its exit code. Arguments are built as a verb followed by quoted values. The ExitCode values
 * decide the outcome: RestartRequired sets the restart flag, Success returns normally, and any
 * other code throws InvalidOperationException with the code in the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public class UpdateShellLogic : IUpdateLogic, IUninstallLogic, IProgressSupport
    {
        private const string updateShellAppName = "UpdateShell.exe";
        private readonly ILog _log;
        private readonly string _updateShellPath;

        /// <summary>
        /// The folder is stored without checks and is combined with the executable name on each
        /// call.
        /// </summary>
        public UpdateShellLogic(string updateShellPath)
        {
            _updateShellPath = updateShellPath;
            _log = LogManager.Logger;
        }

        public void Update(string uri, IEnumerable<string> contentIds, TaskInterruptRequest interruptRequest, out bool restartRequired, out bool exitRequired)
        {
            restartRequired = false;
            exitRequired = false;
            throw new NotImplementedException();
        }

        public void Update(string uri, out bool restartRequired, out bool exitRequired)
        {
            if (string.IsNullOrEmpty(uri))
            {
                _log.Error("The URI is null or empty");
                throw new ArgumentException("The URI cannot be empty", "uri");
            }

            _log.Trace("Updating contents");
            restartRequired = false;
            exitRequired = false;

            // Quoting keeps a uri that contains spaces as one argument. For example, C:\My
            // Files\pkg produces the arguments: update "C:\My Files\pkg".
            uri = QuoteArgument(uri);
            string arguments = string.Format("update {0}", uri);

            string processPath = Path.Combine(_updateShellPath, updateShellAppName);
            int exitCode = ExeManagement.Execute(processPath, arguments);

            // Exit code 3 sets restartRequired, 0 is success, and any other value throws;
            // exitRequired stays false here.
            if (exitCode == (int)ExitCode.RestartRequired)
            {
                restartRequired = true;
            }
            else if (exitCode != (int)ExitCode.Success)
            {
                throw new InvalidOperationException(string.Format("An error occured during updating contents. ExitCode: {0}.", exitCode));
            }

            _log.Trace("The contents have been updated");
        }

        /// <summary>
        /// All ids go into a single UpdateShell run, each quoted separately and separated by
        /// spaces, so ids a and b c become: uninstall "a" "b c". An empty list still starts the
        /// program, with only the verb and a trailing space.
        /// </summary>
        public void Uninstall(IEnumerable<string> contentIds, out bool restartRequired)
        {
            if (contentIds == null)
            {
                _log.Error("Content names is null");
                throw new ArgumentNullException("contentIds");
            }

            _log.Trace("Deleting contents");
            restartRequired = false;

            var contentIdArray = (contentIds as string[]) ?? contentIds.ToArray();
            var ids = string.Join(" ", contentIdArray.Select(QuoteArgument));
            var arguments = string.Format("uninstall {0}", ids);

            string processPath = Path.Combine(_updateShellPath, updateShellAppName);
            int exitCode = ExeManagement.Execute(processPath, arguments);

            if (exitCode == (int)ExitCode.RestartRequired)
            {
                restartRequired = true;
            }
            else if (exitCode != (int)ExitCode.Success)
            {
                throw new InvalidOperationException(string.Format("An error occured during deleting contents. ExitCode: {0}.", exitCode));
            }

            _log.Trace("The contents have been deleted");
        }

        public double GetPercentage()
        {
            _log.Trace("GetPercentage method not implemented");
            return 0;
        }

        public event EventHandler ProgressChanged;

        /// <summary>
        /// Quotes one argument for the Windows command-line parser. Backslashes directly before a
        /// quote are doubled and the quote is escaped, and trailing backslashes are doubled because
        /// a closing quote follows. For example, a"b becomes "a\"b", C:\dir\ becomes "C:\dir\\",
        /// and null becomes an empty pair of quotes.
        /// </summary>
        private static string QuoteArgument(string argument)
        {
            var escaped = Regex.Replace(argument ?? string.Empty, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
