using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Reads and sets the system clock (UTC) and time zone, and sets the clock from a time server.
    /// The setters call the operating system and return false when it refuses.
    /// </summary>
    public static class SystemTimeProvider
    {
        private const int NtpPort = 123;
        private const int NtpTimeout = 5000; // ms
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime GetSystemTime()
        {
            return DateTime.UtcNow;
        }

        public static string GetCurrentTimeZoneName()
        {
            return TimeZoneInfo.Local.Id;
        }

        /// <summary>
        /// A time of unspecified kind is taken as UTC, the kind of the system clock.
        /// </summary>
        public static bool SetSystemTime(DateTime time)
        {
            var systemTime = ToSystemTime(time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time);
            return Environment.OSVersion.Platform == PlatformID.WinCE
                ? SetSystemTimeWinCE(ref systemTime)
                : SetSystemTimeWin32(ref systemTime);
        }

        /// <summary>
        /// Sets the time zone found by its id or standard name, with the daylight rule in force
        /// today. Returns false for an unknown zone.
        /// </summary>
        public static bool SetTimeZoneInformation(string timeZone)
        {
            var zone = TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(z => z.Id == timeZone || z.StandardName == timeZone);
            if (zone == null)
            {
                return false;
            }

            var information = new TimeZoneInformation
            {
                Bias = -(int)zone.BaseUtcOffset.TotalMinutes,
                StandardName = zone.StandardName,
                DaylightName = zone.DaylightName
            };
            var rule = zone.GetAdjustmentRules().FirstOrDefault(r => r.DateStart <= DateTime.Today && DateTime.Today <= r.DateEnd);
            if (rule != null)
            {
                information.DaylightBias = -(int)rule.DaylightDelta.TotalMinutes;
                information.DaylightDate = ToSystemTime(rule.DaylightTransitionStart);
                information.StandardDate = ToSystemTime(rule.DaylightTransitionEnd);
            }

            return Environment.OSVersion.Platform == PlatformID.WinCE
                ? SetTimeZoneInformationWinCE(ref information)
                : SetTimeZoneInformationWin32(ref information);
        }

        /// <summary>
        /// Asks the host for the time over SNTP and sets the system clock to it.
        /// </summary>
        /// <exception cref="SocketException">The host does not answer.</exception>
        /// <exception cref="Win32Exception">The system clock cannot be set.</exception>
        public static void SyncSystemTime(string syncHost)
        {
            if (string.IsNullOrEmpty(syncHost))
            {
                throw new ArgumentException("The sync host cannot be empty", "syncHost");
            }

            if (!SetSystemTime(QueryNtpTime(syncHost)))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to set the system time");
            }
        }

        private static DateTime QueryNtpTime(string host)
        {
            // Version 3, client mode; the server answers with its transmit time at bytes 40-47.
            var packet = new byte[48];
            packet[0] = 0x1B;

            using (var client = new UdpClient())
            {
                client.Client.ReceiveTimeout = NtpTimeout;
                client.Connect(host, NtpPort);
                client.Send(packet, packet.Length);
                var remote = new IPEndPoint(IPAddress.Any, 0);
                packet = client.Receive(ref remote);
            }

            ulong seconds = ((ulong)packet[40] << 24) | ((ulong)packet[41] << 16) | ((ulong)packet[42] << 8) | packet[43];
            ulong fraction = ((ulong)packet[44] << 24) | ((ulong)packet[45] << 16) | ((ulong)packet[46] << 8) | packet[47];
            return NtpEpoch.AddMilliseconds(seconds * 1000 + fraction * 1000 / 0x100000000UL);
        }

        private static SystemTime ToSystemTime(DateTime time)
        {
            return new SystemTime
            {
                Year = (ushort)time.Year,
                Month = (ushort)time.Month,
                DayOfWeek = (ushort)time.DayOfWeek,
                Day = (ushort)time.Day,
                Hour = (ushort)time.Hour,
                Minute = (ushort)time.Minute,
                Second = (ushort)time.Second,
                Milliseconds = (ushort)time.Millisecond
            };
        }

        /// <summary>
        /// A transition repeats every year, so the year stays 0; a floating rule gives the week of
        /// the month in Day, as TIME_ZONE_INFORMATION expects.
        /// </summary>
        private static SystemTime ToSystemTime(TimeZoneInfo.TransitionTime transition)
        {
            return new SystemTime
            {
                Month = (ushort)transition.Month,
                DayOfWeek = (ushort)transition.DayOfWeek,
                Day = (ushort)(transition.IsFixedDateRule ? transition.Day : transition.Week),
                Hour = (ushort)transition.TimeOfDay.Hour,
                Minute = (ushort)transition.TimeOfDay.Minute,
                Second = (ushort)transition.TimeOfDay.Second
            };
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SystemTime
        {
            public ushort Year;
            public ushort Month;
            public ushort DayOfWeek;
            public ushort Day;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public ushort Milliseconds;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct TimeZoneInformation
        {
            public int Bias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string StandardName;
            public SystemTime StandardDate;
            public int StandardBias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DaylightName;
            public SystemTime DaylightDate;
            public int DaylightBias;
        }

        [DllImport("kernel32.dll", EntryPoint = "SetSystemTime", SetLastError = true)]
        private static extern bool SetSystemTimeWin32(ref SystemTime systemTime);

        [DllImport("coredll.dll", EntryPoint = "SetSystemTime", SetLastError = true)]
        private static extern bool SetSystemTimeWinCE(ref SystemTime systemTime);

        [DllImport("kernel32.dll", EntryPoint = "SetTimeZoneInformation", SetLastError = true)]
        private static extern bool SetTimeZoneInformationWin32(ref TimeZoneInformation information);

        [DllImport("coredll.dll", EntryPoint = "SetTimeZoneInformation", SetLastError = true)]
        private static extern bool SetTimeZoneInformationWinCE(ref TimeZoneInformation information);
    }
}
