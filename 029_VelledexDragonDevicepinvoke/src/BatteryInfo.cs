using System;
using System.Runtime.InteropServices;
using Velledex.Dragon.Device.Interface;

namespace Velledex.Dragon.Device
{
    /// <summary>
    /// The device's power status, read from the operating system (coredll on the device).
    /// </summary>
    public class BatteryInfo
    {
        private const byte AcLineOnline = 1;
        private const byte BatteryFlagCharging = 0x08;
        private const byte BatteryFlagNoBattery = 0x80;
        private const byte BatteryPercentUnknown = 0xFF;

        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_POWER_STATUS_EX2
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public int BatteryLifeTime;
            public int BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public int BackupBatteryLifeTime;
            public int BackupBatteryFullLifeTime;
            public int BatteryVoltage;
            public int BatteryCurrent;
            public int BatteryAverageCurrent;
            public int BatteryAverageInterval;
            public int BatterymAHourConsumed;
            public int BatteryTemperature;
            public int BackupBatteryVoltage;
            public byte BatteryChemistry;
        }

        [DllImport("coredll.dll")]
        private static extern int GetSystemPowerStatusEx2(ref SYSTEM_POWER_STATUS_EX2 status, int length, bool update);

        public BatteryInfo(byte acLineStatus, byte batteryFlag, byte batteryLifePercent)
        {
            AcLineStatus = acLineStatus;
            BatteryFlag = batteryFlag;
            BatteryLifePercent = batteryLifePercent;
        }

        public byte AcLineStatus { get; private set; }
        public byte BatteryFlag { get; private set; }

        /// <summary>
        /// Charge in percent, or 255 when unknown.
        /// </summary>
        public byte BatteryLifePercent { get; private set; }

        public static BatteryInfo GetStatus()
        {
            SYSTEM_POWER_STATUS_EX2 status = new SYSTEM_POWER_STATUS_EX2();
            GetSystemPowerStatusEx2(ref status, Marshal.SizeOf(typeof(SYSTEM_POWER_STATUS_EX2)), true);
            return new BatteryInfo(status.ACLineStatus, status.BatteryFlag, status.BatteryLifePercent);
        }

        /// <summary>
        /// Charging while on mains power with the charging flag set; otherwise the charge rounded
        /// down to the icon steps: under 10 percent is Dead, 100 is Charged.
        /// </summary>
        public BatteryLevel GetLevel()
        {
            if ((BatteryFlag & BatteryFlagNoBattery) != 0 || BatteryLifePercent == BatteryPercentUnknown)
                return BatteryLevel.Unknown;
            if (AcLineStatus == AcLineOnline && (BatteryFlag & BatteryFlagCharging) != 0)
                return BatteryLevel.Charging;
            int percent = BatteryLifePercent;
            if (percent >= 100) return BatteryLevel.Charged;
            if (percent >= 80) return BatteryLevel.EightyPercent;
            if (percent >= 60) return BatteryLevel.SixtyPercent;
            if (percent >= 40) return BatteryLevel.FortyPercent;
            if (percent >= 20) return BatteryLevel.TwentyPercent;
            if (percent >= 10) return BatteryLevel.TenPercent;
            return BatteryLevel.Dead;
        }
    }
}
