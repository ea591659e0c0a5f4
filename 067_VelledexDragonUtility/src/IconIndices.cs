/*
 * Names two icon index constants, Progress as 0 and Usb as 1.
 */
using System;

namespace Velledex.Dragon.Utility
{
    public static class IconIndices
    {
        public const int Progress = 0;
        public const int Usb = 1;
    }
}
