/*
 * Event data reporting the current device list and whether new devices were added. The list is
 * kept by reference, so later changes by the sender show through.
 */
using Velledex.PlatformComm.Interfaces;
using System;
using System.Collections.Generic;

namespace ConfigurationManagementApp.Interfaces
{
    public class ConnectedPlatformsListChangedEventArgs : EventArgs
    {
        public List<string> AvailableDevices { get; private set; }

        public Boolean NewDevicesAdded { get; private set; }

        public ConnectedPlatformsListChangedEventArgs(List<string> devices, Boolean newDevicesAdded)
        {
            this.AvailableDevices = devices;
            this.NewDevicesAdded = newDevicesAdded;
        }
    }
}
