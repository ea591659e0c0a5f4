#!/usr/bin/env bash
# The PlatformComm host's settings, which its installer writes to the registry on Windows: here
# they go to Mono's registry emulation. Usage: PlatformCommSettings.sh DATA_FOLDER HOST_EXE
# The host's databases and transfer folders go under DATA_FOLDER; HOST_EXE is the host program
# that PlatCommLauncher and the starter service (230) start.
set -euo pipefail
data=$(realpath -m "$1")
exe=$(realpath "$2")
mkdir -p "$data"
csharp -e "$(cat <<CS
var root = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HCP\Velledex_Process_Management\PlatformCommunications\\";
Action<string, string, object> set = (section, name, value) => Microsoft.Win32.Registry.SetValue(root + section, name, value);
// PlatComm service
set("0005D4DF-695D-0777-BD0D-967C4D8B6976", "TargetExePath", "$exe");
// Message storage
set("00169CE1-2841-0777-AEDC-CBC70800783D", "MessageStorageDbFile", "$data/Messages.db");
// Large data transfer: sessions, folders, buffers in KB
set("002C0022-2697-0777-8992-54600EED57BC", "SessionRepositoryDbFile", "$data/Sessions.db");
set("002C0022-2697-0777-8992-54600EED57BC", "IncomingFolder", "$data/Incoming");
set("002C0022-2697-0777-8992-54600EED57BC", "OutgoingFolder", "$data/Outgoing");
set("002C0022-2697-0777-8992-54600EED57BC", "MaxTotalBufferSize", 10240);
set("002C0022-2697-0777-8992-54600EED57BC", "TransferBufferSize", 65536);
set("002C0022-2697-0777-8992-54600EED57BC", "MaxNumberOfParallelDataBlockRequests", 4);
set("002C0022-2697-0777-8992-54600EED57BC", "AllowedSessionsCount", 4);
// Enrollment: storage, seconds of inactivity before a server's platform counts as disconnected
set("008C00D4-DE71-0777-8D91-D92B8D6E4C4A", "EnrollmentStorageDbFile", "$data/Enrollment.db");
set("008C00D4-DE71-0777-8D91-D92B8D6E4C4A", "EnrollmentActivityPeriod", 600);
CS
)"
