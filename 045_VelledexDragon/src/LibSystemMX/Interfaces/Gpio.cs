/*
 * Groups the UInt32 pin identifiers, pin levels and on/off commands used with the pin calls of
 * ILibSystemMx.
 */
using System;

namespace Velledex.Dragon.LibSystemMX.Interfaces
{
    public class Gpio
    {
        public class Pin
        {
            /// <summary>
            /// Pin identifiers start at 1000 and rise by one per pin.
            /// </summary>
            public const UInt32 FdcReset = 1000;
            public const UInt32 FdcPmOn = 1001;
            public const UInt32 WifiBoard = 1002;
            public const UInt32 CtrlMuxVibbt = 1003;
            public const UInt32 PwrNfc = 1004;
            public const UInt32 PwrGlobalWifi = 1005;
        }

        public class PinStatus
        {
            /// <summary>
            /// Low and High share the values 0 and 1 with TurnOff and TurnOn.
            /// </summary>
            public const UInt32 Low = 0;
            public const UInt32 High = 1;
        }

        public class Command
        {
            public const UInt32 TurnOff = 0;
            public const UInt32 TurnOn = 1; 
        }
    }
}
