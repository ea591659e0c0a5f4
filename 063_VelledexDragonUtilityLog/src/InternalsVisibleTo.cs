using System.Runtime.CompilerServices;

// UpdateShell's own log writer (234 ShellLog) writes these levels.
[assembly: InternalsVisibleTo("UpdateShell")]
